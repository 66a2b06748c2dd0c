/*
 * Scrolls two rects upward at speed per second in a loop: when one reaches y 0, the other is put
 * back below by rectTeam1's height.
 */
using UnityEngine;

public class UIAbout : MonoBehaviour
{
    public RectTransform rectTeam1;

    public RectTransform rectTeam2;

    public float speed;

    private bool currentMovable;

    private void Start()
    {
    }

    private void Update()
    {
        UpdatePosition();
    }

    private void UpdatePosition()
    {
        // currentMovable records which rect moved last, so each swap happens once per cycle.
        if (rectTeam2.anchoredPosition.y >= 0f && !currentMovable)
        {
            rectTeam1.anchoredPosition = new Vector2(rectTeam1.anchoredPosition.x, -rectTeam1.sizeDelta.y);
            currentMovable = true;
        }
        if (rectTeam1.anchoredPosition.y >= 0f && currentMovable)
        {
            rectTeam2.anchoredPosition = new Vector2(rectTeam2.anchoredPosition.x, -rectTeam1.sizeDelta.y);
            currentMovable = false;
        }
        rectTeam1.localPosition += Vector3.up * Time.deltaTime * speed;
        rectTeam2.localPosition += Vector3.up * Time.deltaTime * speed;
    }
}
