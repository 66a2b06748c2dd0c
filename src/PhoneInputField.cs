/*
 * An InputField that removes any character other than digits, plus, minus and whitespace as the
 * text changes.
 */
using System.Text.RegularExpressions;
using UnityEngine.Events;
using UnityEngine.UI;

public class PhoneInputField : InputField
{
    protected override void Awake()
    {
        onValueChanged.AddListener(content =>
        {
            var chars = content.ToCharArray();
            for (var i = 0; i < chars.Length; i++)
            {
                var c = chars[i];

                if (!Regex.IsMatch(c.ToString(), @"[+-]|\s") && !char.IsNumber(c))
                {
                    // Only the first bad character is removed here; setting text raises
                    // onValueChanged again, which removes the next one.
                    text = text.Remove(i, 1);
                    break;
                }
            }
        });
    }
}
