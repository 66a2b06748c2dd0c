/*
 * Fades description sprites by horizontal distance from the camera: inside a band around the
 * camera x, alpha is 1, and beyond it alpha falls to 0 over one halfAlphaArea. Update checks only
 * currentIndex and its two neighbours, and moves the index to a neighbour whose alpha exceeds the
 * current one, so the index follows the camera one step per frame. desContainer needs at least one
 * child.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShowColorPic : MonoBehaviour
{
    private const float cSolidPercent = 0.2f;

    public Transform desContainer;

    private List<Transform> descriptions;

    private float cameraWidth;

    private float leftAlphaPos;

    private float rightAlphaPos;

    private int currentIndex;

    private float halfAlphaArea;

    private float maxAlpha;

    private float curAlpha;

    private void Start()
    {
        descriptions = new List<Transform>();
        for (int i = 0; i < desContainer.childCount; i++)
        {
            descriptions.Add(desContainer.GetChild(i));
        }
        cameraWidth = Camera.main.orthographicSize * Camera.main.pixelWidth / Camera.main.pixelHeight;
        // Example: orthographicSize 5 at 16:9 gives cameraWidth 8.89 and halfAlphaArea 3.56; with
        // the camera at 0, a sprite at x 5.33 gets alpha 0.5.
        halfAlphaArea = cameraWidth * 0.8f / 2f;
        currentIndex = 0;
    }

    private void Update()
    {
        leftAlphaPos = Camera.main.transform.position.x - halfAlphaArea;
        rightAlphaPos = Camera.main.transform.position.x + halfAlphaArea;
        if (descriptions[currentIndex].position.x > rightAlphaPos)
        {
            maxAlpha = 1f - (descriptions[currentIndex].position.x - rightAlphaPos) / halfAlphaArea;
        }
        else if (descriptions[currentIndex].position.x < leftAlphaPos)
        {
            maxAlpha = 1f - (leftAlphaPos - descriptions[currentIndex].position.x) / halfAlphaArea;
        }
        else
        {
            maxAlpha = 1f;
        }
        maxAlpha = Mathf.Clamp01(maxAlpha);
        descriptions[currentIndex].GetChild(0).GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, maxAlpha);
        if (currentIndex > 0)
        {
            if (descriptions[currentIndex - 1].position.x > rightAlphaPos)
            {
                curAlpha = 1f - (descriptions[currentIndex - 1].position.x - rightAlphaPos) / halfAlphaArea;
            }
            else if (descriptions[currentIndex - 1].position.x < leftAlphaPos)
            {
                curAlpha = 1f - (leftAlphaPos - descriptions[currentIndex - 1].position.x) / halfAlphaArea;
            }
            else
            {
                curAlpha = 1f;
            }
            // A neighbour far enough out to get a negative value is left untouched and keeps its
            // last alpha.
            if (curAlpha >= 0f)
            {
                descriptions[currentIndex - 1].GetChild(0).GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, curAlpha);
                if (curAlpha > maxAlpha)
                {
                    currentIndex--;
                }
            }
        }
        if (currentIndex >= descriptions.Count - 1)
        {
            return;
        }
        // After a left move, index+1 is the old current, whose alpha equals maxAlpha, so the index
        // cannot jump straight back.
        if (descriptions[currentIndex + 1].position.x > rightAlphaPos)
        {
            curAlpha = 1f - (descriptions[currentIndex + 1].position.x - rightAlphaPos) / halfAlphaArea;
        }
        else if (descriptions[currentIndex + 1].position.x < leftAlphaPos)
        {
            curAlpha = 1f - (leftAlphaPos - descriptions[currentIndex + 1].position.x) / halfAlphaArea;
        }
        else
        {
            curAlpha = 1f;
        }
        if (curAlpha >= 0f)
        {
            descriptions[currentIndex + 1].GetChild(0).GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, curAlpha);
            if (curAlpha > maxAlpha)
            {
                currentIndex++;
            }
        }
    }
}
