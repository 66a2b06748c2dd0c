/*
 * Base component for objects that react to input. Each instance registers itself with the
 * ModelCtrlMgr singleton in Awake and unregisters in OnDestroy. Every input and platform callback
 * is an empty virtual method, so a subclass overrides only the events it handles.
 */
using UnityEngine;

public class ModelController : MonoBehaviour
{
    //get singleton
    internal void Awake()
    {
        // Reading Instance finds the manager or creates one if the scene has none.
        Singleton<ModelCtrlMgr>.Instance.registerCtrl(this);
    }

    //destroy
    internal void OnDestroy()
    {
        //why not auto, because the order is diff
        if (Singleton<ModelCtrlMgr>.Instance)
        {
            // The guard matters because Instance returns null once the application is quitting,
            // and objects destroyed during quit must then skip unregistering.
            Singleton<ModelCtrlMgr>.Instance.unregisterCtrl(this);
        }
    }

    private void Update()
    {

    }

    #region 输入
    //单指单击
    public virtual void injectClick(qhInput.ArgTap t)
    {

    }
    //单指双击
    public virtual void injectDoubleClick(qhInput.ArgTap t)
    {

    }
    //单指触摸
    public virtual void injectTouchBegin(qhInput.ArgTouch t)
    {

    }
    //单指拖动
    public virtual void injectTouchMove(qhInput.ArgTouch t)
    {

    }
    //单指抬起
    public virtual void injectTouchEnd(System.Collections.Generic.List<qhInput.ArgTouch> tl)
    {

    }
    //双指开始缩放
    public virtual void injectZoomBegin(qhInput.ArgPinch t)
    {

    }
    //双指缩放移动
    public virtual void injectZoomMove(qhInput.ArgPinch t)
    {

    }
    //双值抬起
    public virtual void injectZoomEnd(qhInput.ArgPinch t)
    {

    }
    //麦克风接口
    public virtual void injectMicrophone(WB_Microphone t)
    {

    }
    //相册接口
    public virtual void injectPhotoAlbum(WB_String t)
    {

    }
    //login
    public virtual void injectOtherLogin(WB_OtherLogin t)
    {

    }
    //pay
    public virtual void injectPay(WB_PAY t)
    {

    }

    #endregion
}
