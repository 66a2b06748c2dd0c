/*
 * Fades the success panel in over 0.5 s each time it is enabled. Finish marks task 1 done and
 * loads the Index scene; Again restarts the process in place.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FirePotSuccess : MonoBehaviour
{
    public CanvasGroup _canvasGrop;
    public Button btnFinish;
    public Button btnAgain;

    public GameObject particleFirework;
    void Start()
    {
        particleFirework.SetActive(true);
        // Start runs once, so these listeners are added only once even when the panel is shown
        // again after a restart.
        btnFinish.onClick.AddListener(finishFire);
        btnAgain.onClick.AddListener(againFire);
    }

    void OnEnable()
    {
        StartCoroutine(Show());
    }
    void finishFire()
    {
        Singleton<CharInfo>.Instance.MarkTaskFinished(1);//完成这个任务之后 回到首页显示出未读状态
        qhUtil.Misc.LoadScene("Index");
    }

    void againFire()
    {
        InitProcessScene.Instance.Restart();
    }
    IEnumerator Show()
    {
        _canvasGrop.alpha = 0;
        DOTween.To(() => { return _canvasGrop.alpha; }, x => { _canvasGrop.alpha = x; }, 1, 0.5f);
        yield return null;
    }
}
