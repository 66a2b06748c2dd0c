/*
 * Lets the player pick one pot by clicking it. The choice is stored in the static choosed and the
 * pot tweens to desTra; then knowledge page 0, front page 1, the step-1 camera move and the hand
 * hint at brushPos follow in a callback chain. It also swaps or blends the pot's material for
 * later steps, and Reset restores position and original material for a restart.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class GoodPots : MonoBehaviour, IPointerClickHandler
{
    public AudioSource _aduio;
    public Transform desTra;
    public Material[] StepMaterialArr;
    public static GoodPots choosed;//选中的锅具的对应物体
    public Transform brushPos;//笔刷放置点位置
    private Vector3 originalPosition;

    public Material origMat;
    void Start()
    {
        originalPosition = transform.position;
    }
    public void Reset(int stepIndex, string[] param)
    {
        transform.position = originalPosition;
        GetComponent<MeshRenderer>().material = origMat;
        HasSetThePot = false;
        choosed = null;
    }
    void OnDestroy()
    {
        choosed = null;
        HasSetThePot = false;
    }


    /// <summary>
    /// Static like choosed, so both are shared by every pot: after one click no pot reacts until
    /// Reset or OnDestroy clears them.
    /// </summary>
    public static bool HasSetThePot = false;//是否已经设置过锅的类型
    public void OnPointerClick(PointerEventData eventData)
    {
        //每次进来的时候，只允许点击一次
        if (!HasSetThePot && choosed == null)
        {
            _aduio.volume = 0.6f;
            _aduio.Play();
            choosed = this;
            HasSetThePot = true;
            InitProcessScene.Instance.potMsg.gameObject.SetActive(false);

            //将锅选择以后立即动画移动到指定位置 使用协程强制延时移动到指定位置
            //此时改变镜头
            transform.DOMove(desTra.position, 1f)
                .OnComplete(() =>
                {
                    MsgInfo msg = InitProcessScene.Instance.showKnowlegePage(0);
                    msg.onFadeOut = () =>
                    {
                        InitProcessScene.Instance.ShowFrontPage(1, () =>
                        {
                            InitProcessScene.Instance.SetCameraPos(1, () =>
                            {
                                InitProcessScene.Instance.showHand(0, brushPos.position);
                            });
                        });
                    };
                });
        }
    }

    /// <summary>
    /// 更换Mat
    /// </summary>
    public void changeMaterial(int i)
    {
        // i must be a valid index into StepMaterialArr.
        GetComponent<MeshRenderer>().material = StepMaterialArr[i];
    }

    /// <summary>
    /// 改变mat的MixValue
    /// </summary>
    /// <param name="value"></param>
    public void SetMaterialMix(float value)
    {
        // Renderer.materials returns this renderer's own material instances, so the change affects
        // only this pot, and only its first material slot.
        var mats = GetComponent<MeshRenderer>().materials;
        Material mat = mats[0];
        if (mat.HasProperty("_MixValue"))
        {
            mat.SetFloat("_MixValue", value);
        }
        else
        {
            Debug.LogError("no mixvalue find in mat");
        }
    }
}
