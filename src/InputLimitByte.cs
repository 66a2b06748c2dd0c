/*
 * Caps an InputField's content at MaxLimit bytes of UTF-8 by rejecting any typed character that
 * would push the encoded length over the limit.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class InputLimitByte : MonoBehaviour
{
    public int MaxLimit = 30;

    private InputField inputField;

    private void Awake()
    {
        inputField = transform.GetComponent<InputField>();
    }

    void Start()
    {
        inputField.onValidateInput = new InputField.OnValidateInput(OnValidateInput);
    }

    private char OnValidateInput(string text, int charIndex, char addedChar)
    {
        int cnt = System.Text.Encoding.UTF8.GetBytes((text + addedChar)).Length;
        if (cnt > MaxLimit)
        {
            // Returning '\0' makes InputField drop the character; with MaxLimit 30, a 3-byte
            // character is refused once the text holds 28 bytes.
            return '\0';
        }
        return addedChar;
    }
}
