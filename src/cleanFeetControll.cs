/*
 * Runs the feet-cleaning step. A click, accepted only after unbreallaControll.finishStep, tweens
 * the parent transform to brushStartPos. Drags then move this object within maxDis of origin,
 * adding each moved distance to curDistance and blending potMaterial's _MixValue. At 0.5 units it
 * shows knowledge page 7 and hides itself. When that page fades out, it sets finishStep, shows
 * front page 8, pauses the music, moves the camera to pose 8 and starts FireControll.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class cleanFeetControll : MonoBehaviour, IPointerClickHandler, IDragHandler
{
    public Transform brushStartPos;//笔刷放置时的开始位置
    private bool onThePot;//是否位于锅上

    public Transform origin;
    public MeshRenderer potMeshRender;//蜡纸上的完成进度展示用的是同一个Mat
    private Material potMaterial;

    public Transform cleanPotPos;

    public static cleanFeetControll Instance;

    private Vector3 originalPos;
    private Quaternion originalRot;


    public AudioSource _audioSource; 

    private float maxDis = 0.2f;
    void Start()
    {
        Instance = this;
        // Reading .material gives this renderer its own material instance, so _MixValue changes
        // here leave the shared asset untouched.
        potMaterial = potMeshRender.material;
        originalPos = transform.parent.position;
        originalRot = transform.parent.rotation;
    }
    public void Reset(int stepIndex, string[] param)
    {
        gameObject.SetActive(true);
        finishStep = false;
        curDistance = 0;
        // Reset puts the parent at a fixed local pose and zeroes this object's local offset, which
        // dragging changes.
        transform.parent.localPosition = new Vector3(2.471f, 0.968f, 0.014f);
        transform.parent.localRotation = Quaternion.Euler(-90, 0, 0);

        transform.localPosition = new Vector3(0,0,0);
        onThePot = false;
        potMaterial.SetFloat("_MixValue", 0);
    }
    void OnDestroy()
    {
        Instance = null;
        finishStep = false;

    }


    public void OnPointerClick(PointerEventData eventData)
    {
        //上一步没有处理完，此步不可以进行操作
        if (!unbreallaControll.finishStep)
        {
            Debug.Log("还行完成之前的操作");
            return;
        }
        if (!onThePot)
        {
            // Clicks move the parent; only the rotation's OnComplete sets onThePot, so drags
            // during the 1 s flight do nothing.
            transform.parent.DOKill();
            //将笔刷移到锅的上方
            Debug.Log("on the pot");
            Debug.Log("brush start pos:" + brushStartPos.position.ToString());
            transform.parent.DOMove(brushStartPos.position, 1f);
            transform.parent.DORotate(brushStartPos.rotation.eulerAngles, 1).OnComplete(() =>
            {
                InitProcessScene.Instance.showHand(1, transform.parent.position);
                onThePot = true;
            });
        }
    }
    public static bool finishStep = false;
    private float curDistance;//当前识别拖动出的距离
    const float finishDistance = 0.5f;//能够判断为完成的距离



    /// <summary>
    /// 拖拽刷子
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (onThePot)
        {
            Vector3 newPos = Camera.main.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(transform.position) + new Vector3(eventData.delta.x, eventData.delta.y, 0));
            //由于此时的刷子是直接放置在锅内的，如果能够让刷子上移动，显示完成进度，需要限制拖拽位置，使其在合理的范围内
            float dis = Vector3.Distance(newPos, origin.position);
            if (dis > maxDis)
            {
                // Pulls the point back to maxDis from origin along the same direction: 0.5 away is
                // scaled by 0.4 to 0.2 away.
                newPos = origin.position + (newPos - origin.position) * (maxDis / Vector3.Distance(newPos, origin.position));
            }

            //修正当前值
            curDistance += Vector3.Distance(newPos, transform.position);

            transform.position = newPos;//实时更新位置

            if (!_audioSource.isPlaying)
            {
                _audioSource.Play();
            }


            if (curDistance >= finishDistance)
            {
                SetMaterialMix(1);
                //完成这一步
                MsgInfo msg = InitProcessScene.Instance.showKnowlegePage(7);
                msg.onFadeOut = () =>
                {
                    Debug.Log("clean feet step have finished.next is fire");
                    finishStep = true;
                    InitProcessScene.Instance.ShowFrontPage(8, () =>
                    {
                        InitFireStep1();
                    });
                };
                // Deactivating the object ends OnDrag calls, so this branch runs once until Reset
                // reactivates it.
                gameObject.SetActive(false);
            }
            else
            {
                // At 0.25 travelled the mix shows 0.5.
                SetMaterialMix(curDistance / finishDistance);
            }
        }
    }


    void InitFireStep1()
    {
        // Music stays paused through the fire step; FireControll.stepFinish unpauses it.
        MusicControl._instance.Pause();
        InitFireStep2();
    }

    private void InitFireStep2()
    {
        //开始设置火待方位  这一步很重要！因为火存在延时
        InitProcessScene.Instance.SetCameraPos(8, () =>
          {
              // The brush is hidden by now and cannot run the log request, so the stove sends it.
              StatisticsUtils.GLogEnterTechStove(FireControll.Instance);
              // Init must run after the camera reaches pose 8, because it places the hand hint
              // from a world-to-screen projection of the stove.
              FireControll.Instance.Init();
          });
    }
    /// <summary>
    /// 将Pot的mat改为脚泡土的Mat
    /// </summary>
    public void ChangePotMaterialToCleanFeet()
    {
        potMeshRender.material = cleanFeetMat;
        // From here the mix is written to cleanFeetMat itself, the object the renderer now uses,
        // starting at 0.
        potMaterial = cleanFeetMat;
        potMaterial.SetFloat("_MixValue", 0);
    }

    /// <summary>
    /// 设置锅的位置
    /// </summary>
    public void ChangePotPosWithAnimation(Transform transPos)
    {
        // Moves the pot renderer's parent, in position and rotation, over 1 s.
        potMeshRender.transform.parent.DOMove(transPos.position, 1f);
        potMeshRender.transform.parent.DORotate(transPos.rotation.eulerAngles, 1);
    }

    public Material  cleanFeetMat;
    /// <summary>
    /// 设置锅的混合值
    /// </summary>
    public void SetMaterialMix(float value)
    {
        if (potMaterial.HasProperty("_MixValue"))
        {
            potMaterial.SetFloat("_MixValue", value);
        }
        else
        {
            Debug.LogError("no mixvalue find in mat");
        }
    }

    public Transform firePos;
}
