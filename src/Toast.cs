/*
 * Shows a short-lived message. The static Show places the toast prefab under "Canvas", sets its
 * text and starts the fade. The fade waits 1 s, lowers alpha to 0 over 2 s, destroys the object
 * and then runs the optional action. Show returns null when there is no Canvas.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Toast : MonoBehaviour
{
    public Text content;
    public CanvasGroup canvasGrop;

    public static Toast Show(string text, UnityAction action = null)
    {
        GameObject canvas = GameObject.Find("Canvas");
        if (canvas != null)
        {
            var prefab = Singleton<AssetMgr>.Instance.LoadAsset<GameObject>("Assets/Prefabs/shared/toast.prefab");
            GameObject go = Instantiate(prefab, canvas.transform);
            Toast toast = go.GetComponent<Toast>();
            toast.SetText(text);
            toast.Show(action);
            return toast;
        }
        return null;
    }
    
    public void Show(UnityAction action = null)
    {
        // CompleteAll finishes any running tween, so an earlier toast jumps to its end and is
        // destroyed at once, and its action runs right away.
        DOTween.CompleteAll();
        gameObject.SetActive(true);

        // Fades from the current alpha. The object is destroyed before the action runs.
        DOTween.To(() => canvasGrop.alpha, x => canvasGrop.alpha = x, 0, 2.0f).SetDelay(1f).OnComplete(() =>
        {
            Destroy(gameObject);
            if(action != null) action();
        });
    }

    public void SetText(string text)
    {
        content.text = text;
    }
}
