/*
 * Animates a model between its whole form and four separate part layouts by scaling each part's
 * transform. Split scales the parts toward four target scales read from CF_ModelLayerScale for
 * scaleId, while Reset and ShowBase scale them back toward one. Both coroutines share curAnimTime,
 * and each public call stops the running animation first. Calls made while the object is inactive
 * are ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SplitController : MonoBehaviour
{
    /// <summary>
    /// Row key for CF_ModelLayerScale; it is read once in Awake, so changing it later has no
    /// effect.
    /// </summary>
    public int scaleId;

    public GameObject baseLayout;

    public GameObject taiLayout;
    public GameObject xiacaiLayout;
    public GameObject youLayout;
    public GameObject shangcaiLayout;

    const float cSplitTime = 1f;
    /// <summary>
    /// Elapsed time of the running animation. It returns to 0 only when a loop finishes, so an
    /// animation started over a stopped one begins from the time already elapsed.
    /// </summary>
    float curAnimTime = 0f;

    Vector3[] vectors;
    void Awake()
    {
        var config = CF_ModelLayerScale.Instance.getItem(scaleId);
        // Targets in the order tai, xiacai, you, shangcai, matching the Slerp calls in Spliting.
        vectors = new Vector3[] { config.Layer1, config.Layer2, config.Layer3, config.Layer4 };
    }

    public void ShowLayout(bool tai, bool xiacai, bool you, bool shangcai)
    {
        if (baseLayout != null)
        {
            // Showing any part layout hides the base model.
            baseLayout.SetActive(false);
        }
        if (taiLayout != null)
        {
            taiLayout.SetActive(tai);
        }
        if (xiacaiLayout != null)
        {
            xiacaiLayout.SetActive(xiacai);
        }
        if (youLayout != null)
        {
            youLayout.SetActive(you);
        }
        if (shangcaiLayout != null)
        {
            shangcaiLayout.SetActive(shangcai);
        }
    }

    // 展示总
    public void ShowBase()
    {
        if (gameObject.activeSelf)
        {
            StopAllCoroutines();
            StartCoroutine(Reseting());
            // Parts are hidden at once while Reseting scales them back toward one out of sight,
            // and the base model is shown.
            ShowLayout(false, false, false, false);
            if (baseLayout != null)
            {
                baseLayout.SetActive(true);
            }
        }
    }

    // 分开成各个部位
    public void Split()
    {
        if (gameObject.activeSelf)
        {
            ShowLayout(true, true, true, true);
            StopAllCoroutines();
            StartCoroutine(Spliting());
        }
    }

    // 重置到初始态
    public void Reset()
    {
        if (gameObject.activeSelf)
        {
            ShowLayout(true, true, true, true);
            StopAllCoroutines();
            StartCoroutine(Reseting());
        }
    }

    IEnumerator Spliting()
    {
        do
        {
            curAnimTime += Time.deltaTime;
            var index = 0;
            // index advances only for present layouts, so with taiLayout unset the xiacai layout
            // takes Layer1.
            Slerp(taiLayout, ref index);
            Slerp(xiacaiLayout, ref index);
            Slerp(youLayout, ref index);
            Slerp(shangcaiLayout, ref index);
            yield return null;
        } while (curAnimTime <= cSplitTime);

        curAnimTime = 0;
    }

    void Slerp(GameObject layout, ref int index)
    {
        if (layout != null)
        {
            Transform trans = layout.transform;
            // Each frame moves from the current scale with t = elapsed / 1s, e.g. at 0.5s it
            // covers half the remaining distance; Vector3.Slerp clamps t, so the last frame, with
            // elapsed above 1, lands on the target.
            trans.localScale = Vector3.Slerp(trans.localScale, vectors[index++], curAnimTime / cSplitTime);
        }
    }

    void Reset(GameObject layout, Vector3 targetScale)
    {
        if (layout != null)
        {
            Transform trans = layout.transform;
            trans.localScale = Vector3.Slerp(trans.localScale, targetScale, curAnimTime / cSplitTime);
        }
    }

    IEnumerator Reseting()
    {
        do
        {
            curAnimTime += Time.deltaTime;
            // The tai part returns to 0.999 rather than exactly one.
            Reset(taiLayout, new Vector3(0.999f, 0.999f, 0.999f));
            Reset(xiacaiLayout, Vector3.one);
            Reset(youLayout, Vector3.one);
            Reset(shangcaiLayout, Vector3.one);
            yield return null;
        } while (curAnimTime <= cSplitTime);

        curAnimTime = 0;
    }
}
