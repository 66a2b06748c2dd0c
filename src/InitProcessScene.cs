/*
 * Coordinates the step-by-step scene through the static Instance. It moves the camera to per-step
 * poses and drives the shared title page, knowledge page, hand hint, pot message and finish panel
 * that the step components call into. Step indices select entries of stepCameraPosArr and of the
 * two id tables passed to the UI panels. Start hides every panel and opens the first title page;
 * Restart resets each step component and replays that opening.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class InitProcessScene : MonoBehaviour
{
    public Transform[] stepCameraPosArr;//摄像机的位置

    /// <summary>
    /// Indexed by step, so showKnowlegePage accepts steps 0 to 7; frontPageArr has one more entry,
    /// so ShowFrontPage accepts 0 to 8.
    /// </summary>
    int[] stepKnowlegeArr = new int[] { 66, 68, 70, 72, 74, 76, 78, 80 };
    int[] frontPageArr = new int[] { 62, 67, 69, 71, 73, 75, 77, 79, 81 };

    public static InitProcessScene Instance;

    public UnityAction setCameraFinish;

    /// <summary>
    /// Index of the last camera pose requested; it starts at 0, so a first request for pose 0 is
    /// ignored.
    /// </summary>
    private int cameraState;

    public Transform handStartTrans;

    public StepFrontPage panelStepTitle;
    public MsgInfo panelStepTip;
    public HandRemind HandTip;
    public PotMsg potMsg;

    public FirePotSuccess panelFinish;

    void Start()
    {
        Instance = this;
        ResetUI();


        // The opening hand hint is raised 0.3 world units above handStartTrans.
        Vector3 adjustPos = new Vector3(handStartTrans.position.x, handStartTrans.position.y + 0.3f, handStartTrans.position.z);
        ShowFrontPage(0, () =>
        {
            showHand(0, adjustPos);
        });
    }

    /// <summary>
    /// 重置UI
    /// </summary>
    void ResetUI()
    {
        panelStepTitle.gameObject.SetActive(false);
        panelStepTip.gameObject.SetActive(false);
        HandTip.gameObject.SetActive(false);
        potMsg.gameObject.SetActive(false);
        panelFinish.gameObject.SetActive(false);
    }

    /// <summary>
    /// 重新来一次
    /// </summary>
    public void Restart()
    {
        ResetUI();
        string[] paramsOnlineReset = new string[] { "0" };
        // Requires a chosen pot; choosed stays null until a GoodPots click sets it.
        GoodPots.choosed.Reset(0, paramsOnlineReset);
        BrushMoistureControll.BrushInstance.Reset(0, paramsOnlineReset);
        BrushMoistureControll.MoistrureInstance.Reset(0, paramsOnlineReset);
        mometerControll.Instance.Reset(0, paramsOnlineReset);
        NetControll.Instance.Reset(0, paramsOnlineReset);

        AddColorControll.Instance.enabled = true;//在笔刷  水  温度计 添加网子之后 由于没有检测到拖拽结束
        AddColorControll.Instance.Reset(0, paramsOnlineReset);
        ColorBrushControll.Instance.Reset(0, paramsOnlineReset);
        unbreallaControll.Instance.Reset(0, paramsOnlineReset);
        cleanFeetControll.Instance.Reset(0, paramsOnlineReset);
        FireControll.Instance.Reset(0, paramsOnlineReset);

        SetCameraPos(0, () =>
        {
            ShowFrontPage(0, () =>
            {
                showHand(0, handStartTrans.position);
            });
        });
    }

    void OnDestroy()
    {
        Instance = null;
    }



    /// <summary>
    /// 当镜头放置在给定位置时候 展示对应的初始页面
    /// </summary>
    public void ShowFrontPage(int step, UnityAction finishShowFrontPage)
    {
        panelStepTitle.gameObject.SetActive(true);

        panelStepTitle.setUp(frontPageArr[step]);//加载操作指引表  外部字幕
        panelStepTitle.HidePage(finishShowFrontPage);
    }

    /// <summary>
    /// 在指定的位置显示手的动作
    /// </summary>
    public void showHand(int handPicIndex, Vector3 pos)
    {
        HandTip.gameObject.SetActive(true);
        // HandTip is a UI element, so the world point is converted to screen coordinates before
        // positioning.
        HandTip.setUp(handPicIndex, Camera.main.WorldToScreenPoint(pos));
        HandTip.HidePage();
    }

    public MsgInfo showKnowlegePage(int step)
    {
        panelStepTip.gameObject.SetActive(true);
        panelStepTip.Show();
        panelStepTip.setUp(stepKnowlegeArr[step], frontPageArr[step]);//操作详细指引
        return panelStepTip;
    }

    public void showPotMsg(int id_)
    {
        potMsg.gameObject.SetActive(true);
        potMsg.HidePage();
        potMsg.setUp(id_);
    }

    public void showPotFireSuccess()
    {
        panelFinish.gameObject.SetActive(true);
    }

    /// <summary>
    /// 设置相机方位
    /// </summary>
    public void SetCameraPos(int stepNum, UnityAction onComplete = null)
    {
        // A request for the current pose does nothing, not even onComplete, so callers chaining
        // work on it must ask for a different pose.
        if (cameraState != stepNum)
        {
            cameraState = stepNum;
            Transform cameraTrans = Camera.main.transform;
            cameraTrans.DORotate(stepCameraPosArr[stepNum].rotation.eulerAngles, 1);
            // Rotation and position tweens both last 1 s. Only the position tween's completion
            // triggers a callback, and onComplete takes precedence over setCameraFinish.
            DOTween.To(() => { return cameraTrans.position; }, x => { cameraTrans.position = x; }, stepCameraPosArr[stepNum].position, 1)
            .OnComplete(() =>
            {
                if (onComplete != null)
                {
                    onComplete();
                }
                else if (setCameraFinish != null)
                {
                    setCameraFinish();
                }
            });
        }
    }
}
