/*
 * Stretches this RectTransform over the screen safe area once at startup, using the Canvas that
 * Awake finds in its parents to turn safe-area pixels into anchor fractions.
 */
using UnityEngine;


public class Resize : MonoBehaviour
{
    private Canvas canvas;
    private RectTransform safeAreaTransform;

    void Awake()
    {
        safeAreaTransform = GetComponent<RectTransform>();
        canvas = transform.GetComponentInParent<Canvas>();
    }

    void Start()
    {
        ApplySafeArea();
    }

    void ApplySafeArea()
    {
        var safeArea = Screen.safeArea;
            Vector2 anchorMin = safeArea.position;
            Vector2 anchorMax = safeArea.position + safeArea.size;
            // Dividing by the canvas pixel size maps pixels to 0–1 anchors. For example, x 60 on a
            // 1200-wide canvas gives an anchor of 0.05.
            anchorMin.x /= canvas.pixelRect.width;
            anchorMin.y /= canvas.pixelRect.height;
            anchorMax.x /= canvas.pixelRect.width;
            anchorMax.y /= canvas.pixelRect.height;

            safeAreaTransform.anchorMin = anchorMin;
            safeAreaTransform.anchorMax = anchorMax;
    }
}
