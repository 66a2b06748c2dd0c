/*
 * Fades the Image on this object in over Duration.x seconds, holds, then fades it out over
 * Duration.z seconds and deactivates the object.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

public class ImageFiFo : MonoBehaviour
{
    public Vector3 Duration;

    void OnEnable()
	{
        // Each enable restarts the cycle from alpha 0, and StopAllCoroutines cancels a pending
        // wait left from an earlier cycle.
        StopAllCoroutines();
        StartCoroutine(fi_fo(Duration));
    }

    IEnumerator fi_fo(Vector3 duration)
	{
        Image target = GetComponent<Image>();
        var clr = target.color;
        target.color = new Color(clr.r, clr.g, clr.b, 0f);
        DOTween.To(() => target.color.a, x => target.color = new Color(clr.r, clr.g, clr.b, x), 1, duration.x)
            .OnComplete(() => { });
        yield return null;

        // The wait starts one frame after the fade-in begins, not after it ends; with Duration
        // (1,2,1) the fade-out starts about 2 s after enabling.
        yield return new WaitForSeconds(duration.y);

        DOTween.To(() => target.color.a, x => target.color = new Color(clr.r, clr.g, clr.b, x), 0, duration.z)
            .OnComplete(() => target.gameObject.SetActive(false));
        yield return null;
    }
}
