/*
 * Shows a loading overlay by instantiating a prefab under the object named Canvas, spins its
 * starImg every frame, and destroys the whole overlay on Dismiss.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using dorlaTor;

public class Loading : MonoBehaviour
{
    public static Loading Show()
    {
        GameObject go = GameObject.Find("Canvas");
        if (go != null)
        {
            var res = Singleton<AssetMgr>.Instance.LoadAsset<GameObject>("Assets/Prefabs/shared/loading.prefab");
            GameObject copy = Instantiate(res,  go.transform);
            return copy.GetComponent<Loading>();
        }

        // HttpUtils treats this null like a background request, so no overlay and no toasts.
        return null;
    }

    public bool IsShow()
    {
        return gameObject != null && gameObject.activeSelf;
    }

    public void Dismiss()
    {
        Destroy(gameObject);
    }

    public Image starImg;
    public int speed = 500;

    private void Update()
    {
        var rect = starImg.rectTransform;
        // A negative z step turns the image clockwise at speed degrees per second.
        rect.eulerAngles += new Vector3(0, 0, -Time.deltaTime * speed);
    }
}
