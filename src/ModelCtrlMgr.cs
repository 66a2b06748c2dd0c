/*
 * Subscribes for this behaviour's lifetime to the global input and native-callback events, and
 * passes each one to its registered ModelControllers through one shared dispatch loop. Controllers
 * join with registerCtrl and leave with unregisterCtrl. A controller that is disabled, inactive or
 * destroyed stays in the list but is skipped. Every handler returns true to GlobalEvent, whatever
 * the controllers do.
 */
using System.Collections.Generic;
using UnityEngine;
using qhEvent;
using qhInput;

/// <summary>
/// Hands each input event to every registered ModelController that is active and enabled.
/// </summary>
public class ModelCtrlMgr : MonoBehaviour
{
    /// <summary>
    /// Kept in registration order, which is the order in which controllers receive each event;
    /// registerCtrl keeps it free of duplicates.
    /// </summary>
    private List<ModelController> mCtrls = new List<ModelController>();

    /// <summary>
    /// Each subscription here is matched in OnDestroy by an unsubscribe with the same ID, argument
    /// type and handler, so the two lists must be changed together.
    /// </summary>
    void Awake()
    {
        GlobalEvent.subscribe<ArgTap>(ID.input_tap, onTap);
        GlobalEvent.subscribe<ArgTouch>(ID.input_drag_start, onDragStart);
        GlobalEvent.subscribe<ArgTouch>(ID.input_drag_move, onDragMove);
        GlobalEvent.subscribe<List<ArgTouch>>(ID.input_drag_end, onDragEnd);
        GlobalEvent.subscribe<ArgPinch>(ID.input_pinch_start, onPinchStart);
        GlobalEvent.subscribe<ArgPinch>(ID.input_pinch_move, onPinchMove);
        GlobalEvent.subscribe<ArgPinch>(ID.input_pinch_end, onPinchEnd);
        GlobalEvent.subscribe<WB_Microphone>(ID.input_microphone, onMicrophone);
        GlobalEvent.subscribe<WB_String>(ID.input_photoalbum, onPhotoAlbum);
        GlobalEvent.subscribe<WB_OtherLogin>(ID.input_otherlogin, onOtherLogin);
        GlobalEvent.subscribe<WB_PAY>(ID.input_pay, onPay);
    }

    void OnDestroy()
    {
        GlobalEvent.unsubscribe<ArgTap>(ID.input_tap, onTap);
        GlobalEvent.unsubscribe<ArgTouch>(ID.input_drag_start, onDragStart);
        GlobalEvent.unsubscribe<ArgTouch>(ID.input_drag_move, onDragMove);
        GlobalEvent.unsubscribe<List<ArgTouch>>(ID.input_drag_end, onDragEnd);
        GlobalEvent.unsubscribe<ArgPinch>(ID.input_pinch_start, onPinchStart);
        GlobalEvent.unsubscribe<ArgPinch>(ID.input_pinch_move, onPinchMove);
        GlobalEvent.unsubscribe<ArgPinch>(ID.input_pinch_end, onPinchEnd);
        GlobalEvent.unsubscribe<WB_Microphone>(ID.input_microphone, onMicrophone);
        GlobalEvent.unsubscribe<WB_String>(ID.input_photoalbum, onPhotoAlbum);
        GlobalEvent.unsubscribe<WB_OtherLogin>(ID.input_otherlogin, onOtherLogin);
        GlobalEvent.unsubscribe<WB_PAY>(ID.input_pay, onPay);
    }

    /// <summary>
    /// Registering the same controller twice does nothing, so a controller gets each event only
    /// once.
    /// </summary>
    public void registerCtrl(ModelController ctrl)
    {
        if (!mCtrls.Contains(ctrl))
        {
            mCtrls.Add(ctrl);
        }
    }

    /// <summary>
    /// Removing a controller that is not registered does nothing and raises no error.
    /// </summary>
    public void unregisterCtrl(ModelController ctrl)
    {
        mCtrls.Remove(ctrl);
    }

    /// <summary>
    /// Works on a copy, so controllers may register, unregister or be destroyed by the one before.
    /// </summary>
    private bool dispatch(System.Action<ModelController> inject)
    {
        foreach (var ctrl in mCtrls.ToArray())
        {
            // The null test uses Unity's overloaded equality, so a controller destroyed while
            // still in the list is skipped rather than called.
            if (ctrl != null && ctrl.isActiveAndEnabled)
            {
                inject(ctrl);
            }
        }
        // The result does not depend on the controllers; it is what every handler below hands
        // back.
        return true;
    }

    bool onTap(object sender, ArgTap e) { return dispatch(c => c.injectClick(e)); }
    bool onDragStart(object sender, ArgTouch e) { return dispatch(c => c.injectTouchBegin(e)); }
    bool onDragMove(object sender, ArgTouch e) { return dispatch(c => c.injectTouchMove(e)); }
    /// <summary>
    /// A drag end carries the whole list of the drag's samples, not a single sample like the other
    /// drag events.
    /// </summary>
    bool onDragEnd(object sender, List<ArgTouch> e) { return dispatch(c => c.injectTouchEnd(e)); }
    bool onPinchStart(object sender, ArgPinch e) { return dispatch(c => c.injectZoomBegin(e)); }
    bool onPinchMove(object sender, ArgPinch e) { return dispatch(c => c.injectZoomMove(e)); }
    bool onPinchEnd(object sender, ArgPinch e) { return dispatch(c => c.injectZoomEnd(e)); }
    bool onMicrophone(object sender, WB_Microphone e) { return dispatch(c => c.injectMicrophone(e)); }
    bool onPhotoAlbum(object sender, WB_String e) { return dispatch(c => c.injectPhotoAlbum(e)); }
    bool onOtherLogin(object sender, WB_OtherLogin e) { return dispatch(c => c.injectOtherLogin(e)); }
    bool onPay(object sender, WB_PAY e) { return dispatch(c => c.injectPay(e)); }
}
