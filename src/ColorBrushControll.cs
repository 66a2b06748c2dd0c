/*
 * Drives the brush-painting step. A click, accepted only once AddColorControll.finishStep is set,
 * tweens the brush over the pot. Drags then rub it around potCenten, and the distance covered sets
 * the pot's colour mix. At 0.5 units it shows knowledge page 5, then hides itself. When that page
 * fades out, it sets the static finishStep, shows front page 6, moves the camera and starts the
 * rain, and slides the pot to dryPos. Reset restores the pose captured in Start so the step can be
 * replayed.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ColorBrushControll : MonoBehaviour, IPointerClickHandler, IDragHandler
{
    public Transform brushStartPos;//笔刷放置时的开始位置
    private bool onThePot;//是否位于锅上
    public Transform potCenten;
    private float curDistance;
    const float finishDistance = 0.5f;//能够判断为完成的距离

    public static ColorBrushControll Instance;

    public Transform dryPos;//下一步的开始位置

    public AudioSource _audioSource;

    private Vector3 originalPos;
    private Quaternion originalRot;


    /// <summary>
    /// Radius around potCenten that the brush may be dragged within; any point farther out is
    /// pulled back to this distance.
    /// </summary>
    private float maxMoveDis = 0.2f;
    void Start()
    {
        Instance = this;
        originalPos = transform.position;
        originalRot = transform.rotation;
    }
    public void Reset(int stepIndex, string[] param)
    {
        gameObject.SetActive(true);
        finishStep = false;
        curDistance = 0;

        //通过这个设置  图像不会出现m抖动
        transform.position = originalPos;
        transform.rotation = originalRot;
        onThePot = false;
    }
    void OnDestroy()
    {
        Instance = null;
        finishStep = false;
    }



    /// <summary>
    /// 单击颜料 笔刷滑动到上方
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (!AddColorControll.finishStep)
        {
            Debug.Log("前面的步骤还未完成，不可以用笔刷");
            return;
        }
        if (!onThePot)
        {
            // Kills earlier tweens on this transform so repeated clicks during the flight do not
            // stack moves. onThePot only becomes true in the rotation's OnComplete, so drags
            // during the 1 s flight are ignored.
            transform.DOKill();
            //将笔刷移到锅的上方
            transform.DOMove(brushStartPos.position, 1f);
            transform.DORotate(brushStartPos.rotation.eulerAngles, 1).OnComplete(() =>
               {
                   InitProcessScene.Instance.showHand(1, transform.position);
                   onThePot = true;
               });
        }
    }
    /// <summary>
    /// 拖拽颜料
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (onThePot)
        {

            // Projects the brush to screen space, adds the pointer delta with no depth change, and
            // projects back, so the brush follows the pointer at its current distance from the
            // camera.
            Vector3 newPos = Camera.main.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(transform.position) + new Vector3(eventData.delta.x, eventData.delta.y, 0));
            //由于此时的刷子是直接放置在锅内的，如果能够让刷子上移动，显示完成进度，需要限制拖拽位置，使其在合理的范围内

            float dis = Vector3.Distance(newPos, potCenten.position);
            if (dis > maxMoveDis)
            {
                // Scales the offset down to maxMoveDis along the same direction: a point 0.3 from
                // the centre is multiplied by 0.2/0.3 and lands 0.2 away.
                newPos = potCenten.position + (newPos - potCenten.position) * (maxMoveDis / Vector3.Distance(newPos, potCenten.position));
            }

            if (!_audioSource.isPlaying)
            {
                _audioSource.Play();
            }

            //修正当前值
            curDistance += Vector3.Distance(newPos, transform.position);

            transform.position = newPos;//实时更新位置

            AddColorControll.Instance.SetMaterialMix(curDistance / finishDistance);

            if (curDistance >= finishDistance)
            {
                AddColorControll.Instance.SetMaterialMix(1);
                //完成这一步
                MsgInfo msg = InitProcessScene.Instance.showKnowlegePage(5);
                msg.onFadeOut = () =>
                {
                    finishStep = true;
                    InitProcessScene.Instance.ShowFrontPage(6, () =>
                    {
                        InitProcessScene.Instance.SetCameraPos(6, () =>
                        {
                            unbreallaControll.Instance.StartRainThunder();
                        });
                        //开始执行  将涂抹有颜料的锅 移动到下一步制作的地方 镜头的位置不发生变化
                        AddColorControll.Instance.transform.DOMove(dryPos.position, 1f);
                    });
                };
                // Deactivating the brush stops further OnDrag calls, so the completion branch runs
                // once per Reset.
                gameObject.SetActive(false);
            }
        }
    }
    public static bool finishStep = false;

    private static UnityAction et;
}
