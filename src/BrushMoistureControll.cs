/*
 * One script drives two tools, told apart by isMositure; each registers itself in its own static
 * slot. A click tweens the tool to brushStartPos, and only after that tween may it be dragged
 * inside a 0.1-unit sphere around origin. The drag path length drives the chosen pot's material
 * mix. When it reaches one unit, a knowledge page and a front page are shown, and the tool is
 * hidden. The brush's chain sets hasClean, which unlocks the other tool. The other tool's chain
 * moves the camera on to the mometerControll step.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.Events;
public class BrushMoistureControll : MonoBehaviour,IPointerClickHandler,IDragHandler {

    public Transform brushStartPos;
    private bool onThePot = false;

    public Transform origin;

    public ParticleSystem leftParticle;
    public ParticleSystem rightParticle;

    /// <summary>
    /// Set per object in the inspector; it picks the static slot and the completion branch.
    /// </summary>
    public bool isMositure=false;
    /// <summary>
    /// Static and shared by both tools; the brush's completion callbacks set it, and the other
    /// tool's click requires it.
    /// </summary>
    public static bool hasClean = false;
    public static BrushMoistureControll BrushInstance;
    public static BrushMoistureControll MoistrureInstance;
    public Transform brushTrans;
    public Transform moistrueTrans;
    private Vector3 originalPos;
    private Quaternion originalRot;

    private float curDistance = 0;
    /// <summary>
    /// Total path length needed, in world units; for example ten full 0.1-unit strokes finish it.
    /// </summary>
    private const float finishDistance = 1;

    public AudioSource _aduio;
    void Start()
    {
        if (isMositure)
        {
            MoistrureInstance = this;
        }
        else
        {
            BrushInstance = this;
        }
        originalPos = transform.position;
        originalRot = transform.rotation;
    }
    void OnDestroy()
    {
        // Both statics are cleared whichever instance is destroyed.
        BrushInstance = null;
        MoistrureInstance = null;
        hasClean = false;
    }

    public void Reset(int stepIndex, string[] param)
    {
        gameObject.SetActive(true);
        curDistance = 0;
        transform.position = originalPos;
        transform.rotation = originalRot;
        hasClean = false;
        onThePot = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (isMositure && !hasClean) //必须先完成毛刷得染色
        {
            return;
        }
        // onThePot becomes true only in the rotate tween's completion, so drags during the
        // 1-second move are ignored.
        if (!onThePot)
        {
            transform.DOKill();
            transform.DOMove(brushStartPos.position, 1);
            transform.DORotate(brushStartPos.rotation.eulerAngles, 1).OnComplete(()=> {
                onThePot = true;
                InitProcessScene.Instance.showHand(1,brushStartPos.position);//显示小手引导对话
            });
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (onThePot)
        {
            Vector3 curPos = Camera.main.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(transform.position) + new Vector3(eventData.delta.x, eventData.delta.y, 0));
            float originDistance = Vector3.Distance(curPos, origin.position);
            // Clamps the target to a sphere of radius 0.1 around origin; a point 0.2 away is
            // scaled by 0.5 onto the sphere in the same direction.
            if (originDistance > 0.1f)
            { //超过最大范围
                curPos = origin.position + ((curPos - origin.position) * (0.1f / Vector3.Distance(curPos, origin.position)));
            }
            // Only the movement that remains after clamping counts, so pushing against the edge
            // adds little.
            curDistance += Vector3.Distance(curPos, transform.position);
            transform.position = curPos;
            // The object is deactivated below, so this branch runs once. GoodPots.choosed must
            // already be set here and in the progress branch.
            if (curDistance >= finishDistance)
            {
                GoodPots.choosed.SetMaterialMix(1);
                if (!isMositure)
                {
                    // The callbacks chain: the knowledge page fades out, then the front page
                    // finishes, and only then is hasClean set and the hand moved to the second
                    // tool.
                    MsgInfo info = InitProcessScene.Instance.showKnowlegePage(1);
                    info.onFadeOut = () =>
                    {
                        InitProcessScene.Instance.ShowFrontPage(2, () =>
                        {
                            GoodPots.choosed.changeMaterial(0); 
                            hasClean = true;
                            InitProcessScene.Instance.showHand(0, moistrueTrans.position);//显示小手引导对话
                            
                        });
                    };
                }
                else
                {//镇纸控制设置
                    MsgInfo info = InitProcessScene.Instance.showKnowlegePage(2);
                    info.onFadeOut = () =>
                    {
                        InitProcessScene.Instance.ShowFrontPage(3, () =>
                        {
                            InitProcessScene.Instance.setCameraFinish = null;
                            InitProcessScene.Instance.SetCameraPos(2, () =>
                            {
                                InitProcessScene.Instance.showHand(0, mometerControll.Instance.transform.position);
                            });
                        });
                    };
                }
                
                gameObject.SetActive(false);
            }
            else
            {
                if (!_aduio.isPlaying)
                {
                    _aduio.Play();
                }
                GoodPots.choosed.SetMaterialMix(curDistance / finishDistance);
                if (!isMositure)//播放水雾
                {
                    // Mist bursts only on fast horizontal swipes, more than 80 pixels in one drag
                    // event.
                    if (eventData.delta.x < -80)
                    {
                        leftParticle.Play();
                    }
                    else if (eventData.delta.x > 80)
                    {
                        rightParticle.Play();
                    }

                }
            }
        }
    }

}
