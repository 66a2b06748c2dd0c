/*
 * Saves the content rect's starting position in Start and puts it back each time the page is
 * disabled, so every reopening starts from there.
 */
using UnityEngine;

public class AboutPage : MonoBehaviour
{
    public RectTransform contentRec;

    private Vector2 sizeDelta;

    private Vector2 position;

    private void Start()
    {
        sizeDelta = contentRec.sizeDelta;
        position = contentRec.position;
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
        contentRec.position = position;
    }
}
