/*
 * Runs a carousel of display models kept in the DisplayModelInfo singleton. The current model sits
 * at the origin, with the previous and next models one camera width to the left and right. The
 * inject overrides route touch input by showMode. In the index view a click or a rightward swipe
 * fires the activation event. In display mode a horizontal drag slides all three models and
 * switches the current index once a neighbour passes the threshold, and a click enters
 * free-operation mode, which turns on the zoom and rotate controllers. When a drag ends or a model
 * is removed, a coroutine slides the three models back to the centre, and isRemoving blocks drags
 * until it finishes.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using qhEvent;
using qhUtil;
using qhInput;
using LitJson;

public class DisplayModelManager : ModelController
{
    /// <summary>
    /// The activation handler switches between the first two values, and the free-mode methods
    /// switch between the last two.
    /// </summary>
    enum ShowMode
    {
        IndexUI,
        ModelDisplay,
        ModelFreeOp
    }

    /// <summary>
    /// Time window, in seconds, passed to Misc.GetFinalTurningPoint when it finds the final stroke
    /// of a touch.
    /// </summary>
    static float cTouchBackTraceTime = 0.5f;
    /// <summary>
    /// A click is ignored if it comes within this many seconds of the last accepted click.
    /// </summary>
    static float cMinClickInterval = 0.5f;
    static float cMoveIndex = 0.6f;
    /// <summary>
    /// The drag distance in screen space is multiplied by this before it is converted back to world
    /// space.
    /// </summary>
    static float cDragScale = 2;
    /// <summary>
    /// Snap-back stops once the current model is within this many units of the centre, and the
    /// model is then placed exactly at zero.
    /// </summary>
    static float cAnimOffset = 0.5f;
    /// <summary>
    /// Snap-back speed in world units per second, scaled by Time.deltaTime each frame.
    /// </summary>
    static float cAnimSpeed = 18;

    ShowMode showMode;
    /// <summary>
    /// Full visible width of the orthographic main camera in world units; neighbour models are
    /// placed this far from the centre.
    /// </summary>
    float cameraWidth = 0;

    float lastClickTime = 0;
    /// <summary>
    /// True while the snap-back started by a removal is running; injectTouchMove ignores drags
    /// during that time.
    /// </summary>
    bool isRemoving = false;

    void Awake()
    {
        base.Awake();

        // Twice the half-height times the aspect ratio: orthographicSize 5 on a 1920x1080 screen
        // gives 5*1920/1080*2 ≈ 17.78 units.
        cameraWidth = Camera.main.orthographicSize * Camera.main.pixelWidth / Camera.main.pixelHeight * 2;

        GlobalEvent.subscribe<bool>(ID.display_model_activate, onDisplayModelActivate);
        GlobalEvent.subscribe<DisplayModelInfo.Node>(ID.display_model_remove, OnModelRemove);
    }

    void Start()
    {
        // Starts in the index view with the current model and its neighbours laid out. A pending
        // workshop order then fires the activation event, whose handler was subscribed in Awake,
        // and resets the order flag and the last display index to 0.
        onDisplayModelActivate(this, false);
        if (Singleton<CharInfo>.Instance.FromWorkShopOrder)
        {
            GlobalEvent.fire(ID.display_model_activate, this, true);
            Singleton<CharInfo>.Instance.LastDisplayModelIdx = 0;
            Singleton<CharInfo>.Instance.MarkFromWorkShopOrder(0);
        }
    }



    void OnDestroy()
    {
        base.OnDestroy();

        GlobalEvent.unsubscribe<bool>(ID.display_model_activate, onDisplayModelActivate);
        GlobalEvent.unsubscribe<DisplayModelInfo.Node>(ID.display_model_remove, OnModelRemove);
    }

    bool OnModelRemove(object obj, DisplayModelInfo.Node node)
    {
        DisplayModelInfo.Node prev = Singleton<DisplayModelInfo>.Instance.CurModel;
        // StartCoroutine runs the first movement step immediately. isRemoving is set afterwards
        // and cleared only when the animation ends. A running snap-back is stopped first, so two
        // animations never push the same models.
        StopAllCoroutines();
        StartCoroutine(modelPosAnimBack());
        isRemoving = true;
        
        // Announces the model that was current when the removal event arrived; it was read before
        // the coroutine's first step ran.
        GlobalEvent.fire(ID.display_model_change, this, prev);
        return true;
    }

    /// <summary>
    /// Every model is deactivated first, so only the current model and its neighbours end up
    /// visible, whatever was shown before.
    /// </summary>
    bool onDisplayModelActivate(object sender, bool e)
    {
        if (e)
        {
            showMode = ShowMode.ModelDisplay;
        }
        else
        {
            showMode = ShowMode.IndexUI;  
        }
        
        for (int i=0; i< Singleton<DisplayModelInfo>.Instance.Infos.Count; ++i)
        {
            Singleton<DisplayModelInfo>.Instance.Infos[i].model.SetActive(false);
        }
        resetCurrent3ModelPos();

        return true;
    }


    /// <summary>
    /// Needs a current model. A null neighbour is not activated, so it stays hidden.
    /// </summary>
    void resetCurrent3ModelPos()
    {
        DisplayModelInfo.Node curr = Singleton<DisplayModelInfo>.Instance.CurModel;
        curr.model.transform.localPosition = Vector3.zero;
        curr.model.SetActive(true);
        DisplayModelInfo.Node prev = Singleton<DisplayModelInfo>.Instance.PreModel;
        if (prev != null)
        {
            prev.model.transform.localPosition = Vector3.right * -cameraWidth;
            prev.model.SetActive(true);
        }

        DisplayModelInfo.Node next = Singleton<DisplayModelInfo>.Instance.NxtModel;
        if (next != null)
        {
            next.model.transform.localPosition = Vector3.right * cameraWidth;
            next.model.SetActive(true);
        }
    }

    public override void injectClick(ArgTap t)
    {
        // A click counts only if it comes more than cMinClickInterval after the last accepted
        // click and the ray from the touch point hits some collider. lastClickTime is updated only
        // for clicks that hit.
        if (Time.time - lastClickTime > cMinClickInterval)
        {
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(t.mPosition);
            bool success = Physics.Raycast(ray, out hit);
            if (hit.collider != null)
            {
                switch (showMode)
                {
                    case ShowMode.IndexUI:
                        // Leaving the index view also announces the current model again on the
                        // change event.
                        GlobalEvent.fire(ID.display_model_activate, this, true);
                        GlobalEvent.fire(ID.display_model_change, this, Singleton<DisplayModelInfo>.Instance.CurModel);
                        break;
                    case ShowMode.ModelDisplay:
                        {    
                            //定制作品展示界面不允许自由操作
                            DisplayModelInfo.Node model = Singleton<DisplayModelInfo>.Instance.CurModel;
                            // The break inside this block leaves the whole switch, so sell and
                            // order models never enter free mode, though the click still updates
                            // lastClickTime.
                            if (model is DisplayModelInfo.SellNode ||
                                model is DisplayModelInfo.OrderNode)
                            {
                                break;
                            }
                        } 
                        EnterFreeOpMode();
                        break;
                    case ShowMode.ModelFreeOp:
                        if (Singleton<DisplayModelInfo>.Instance.NxtModel != null)
                        {
                            Singleton<DisplayModelInfo>.Instance.NxtModel.model.SetActive(false);
                        }
                        ExitFreeOpMode();
                        break;
                }
                lastClickTime = Time.time;
            }
        }
    }

    //手指移动没有滑动惯性
    public override void injectTouchMove(ArgTouch t)
    {
        // Drags are ignored outside display mode and while a removal snap-back runs. Only moves
        // that are more horizontal than vertical shift the models.
        if (showMode != ShowMode.ModelDisplay || isRemoving)
        {
            return;
        }

        DisplayModelInfo.Node prev = Singleton<DisplayModelInfo>.Instance.PreModel;
        DisplayModelInfo.Node curr = Singleton<DisplayModelInfo>.Instance.CurModel;
        DisplayModelInfo.Node next = Singleton<DisplayModelInfo>.Instance.NxtModel;

        if (Mathf.Abs(t.mDeltaPosition.x) > Mathf.Abs(t.mDeltaPosition.y))
        {
            Vector3 currModelCurWorldPos = curr.model.transform.localPosition;

            // The current model is moved in screen space and then converted back, so each pixel of
            // finger movement shifts it cDragScale pixels on screen. The neighbours get the same
            // world delta, so they stay one camera width apart.
            Vector3 currModelNewWorldPos = Camera.main.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(currModelCurWorldPos) + Vector3.right * t.mDeltaPosition.x * cDragScale);
            curr.model.transform.localPosition = currModelNewWorldPos;
            if (prev != null)
            {
                prev.model.transform.localPosition += currModelNewWorldPos - currModelCurWorldPos;
            }

            if (next != null)
            {
                next.model.transform.localPosition += currModelNewWorldPos - currModelCurWorldPos;
            }

            if (t.mDeltaPosition.x < 0 && next != null)
            {
                // Switches once the next model is closer to the centre than twice the current
                // model's distance. With width 17.78, the current model at -6 and the next at
                // 11.78 gives 11.78 < 12, so the switch happens about a third of a width into the
                // drag.
                if (next.model.transform.localPosition.magnitude < currModelNewWorldPos.magnitude * 2)
                {
                    // The old previous model falls out of the three-model window and is hidden.
                    // The new next model is placed one width to the right of the old next model,
                    // which is now current.
                    if (prev != null)
                        prev.model.SetActive(false);

                    Singleton<DisplayModelInfo>.Instance.SwitchNext();
                    DisplayModelInfo.Node toShow = Singleton<DisplayModelInfo>.Instance.NxtModel;
                    if (toShow != null)
                    {
                        toShow.model.transform.localPosition = next.model.transform.localPosition + Vector3.right * cameraWidth;
                        toShow.model.SetActive(true);
                    }
                }
            }
            if (t.mDeltaPosition.x > 0 && prev != null)
            {
                // Mirrors the leftward case: the old next model is hidden, and the new previous
                // model is placed one width to the left of the old previous model.
                if (prev.model.transform.localPosition.magnitude < currModelNewWorldPos.magnitude * 2)
                {
                    if (next != null)
                        next.model.SetActive(false);

                    Singleton<DisplayModelInfo>.Instance.SwitchPrev();
                    DisplayModelInfo.Node toShow = Singleton<DisplayModelInfo>.Instance.PreModel;
                    if (toShow != null)
                    {
                        toShow.model.transform.localPosition = prev.model.transform.localPosition - Vector3.right * cameraWidth;
                        toShow.model.SetActive(true);
                    }
                }
            }
        }

    }

    public override void injectTouchEnd(List<ArgTouch> tl)
    {
        if (showMode == ShowMode.IndexUI)
        {
            // In the index view, a swipe whose last point lies to the right of its first point
            // activates display mode.
            int fid = Misc.GetFinalTurningPoint(tl, cTouchBackTraceTime);

            ArgTouch fpoint = tl[fid];
            Vector2 mdv = tl[tl.Count - 1].mPosition - tl[0].mPosition;
            if (mdv.x > 0)
            {
                GlobalEvent.fire(ID.display_model_activate, this, true);
            }
            return;
        }



        if (showMode == ShowMode.ModelDisplay)
        {
            int fid = Misc.GetFinalTurningPoint(tl, cTouchBackTraceTime);

            ArgTouch fpoint = tl[fid];
            Vector2 mdv = tl[tl.Count - 1].mPosition - fpoint.mPosition;
            // Any final stroke starts a snap-back except a mainly downward one, which leaves the
            // models where the drag put them.
            if (mdv.y < 0 && Mathf.Abs(mdv.y) >= Mathf.Abs(mdv.x))
            {
            }
            else
            {
                StopAllCoroutines();
                StartCoroutine(modelPosAnimBack());
            }
            return;
        }
        else if (showMode == ShowMode.ModelFreeOp)
        {
            int fid = Misc.GetFinalTurningPoint(tl, cTouchBackTraceTime);

            ArgTouch fpoint = tl[fid];
            Vector2 mdv = tl[tl.Count - 1].mPosition - fpoint.mPosition;
            if (mdv.y > 0 && Mathf.Abs(mdv.y) >= Mathf.Abs(mdv.x))
            {
            }
            return;
        }
    }

    /// <summary>
    /// Captures the three nodes once at the start, so index switches made later do not change which
    /// models it moves. The do-while always takes at least one step. Each frame all three models
    /// move cAnimSpeed*deltaTime in the direction that brings the current model towards x=0; from
    /// x=-6 at 60 fps that is 0.3 units per frame, about 19 frames.
    /// </summary>
    IEnumerator modelPosAnimBack()
    {
        DisplayModelInfo.Node prev = Singleton<DisplayModelInfo>.Instance.PreModel;
        DisplayModelInfo.Node curr = Singleton<DisplayModelInfo>.Instance.CurModel;
        DisplayModelInfo.Node next = Singleton<DisplayModelInfo>.Instance.NxtModel;

        //如果大于最小的误差, 就变回去
        do
        {
            Vector3 moveVec = Vector3.zero;
            if (curr.model.transform.localPosition.x < 0)
            {
                moveVec = Vector3.right * cAnimSpeed * Time.deltaTime;
            }
            else
            {
                moveVec = -Vector3.right * cAnimSpeed * Time.deltaTime;
            }

            curr.model.transform.localPosition += moveVec;
            if (prev != null)
            {
                prev.model.transform.localPosition += moveVec;
            }
            if (next != null)
            {
                next.model.transform.localPosition += moveVec;
            }
            yield return null;
        } while (Mathf.Abs(curr.model.transform.localPosition.x) > cAnimOffset);

        // Plays this object's AudioSource when the slide ends. All three models are then set to
        // exact positions, so the leftover offset of up to cAnimOffset does not build up.
        GetComponent<AudioSource>().Play();

        if (next != null)
        {
            next.model.SetActive(true);
        }

        if (isRemoving)
        {
            // Drags are accepted again from this point.
            isRemoving = false;   
        }

        curr.model.transform.localPosition = Vector3.zero;
        if (prev != null)
            prev.model.transform.localPosition = -Vector3.right * cameraWidth;
        if (next != null)
            next.model.transform.localPosition = Vector3.right * cameraWidth;

    }

    /// <summary>
    /// Resets this object's transform, stops every model's Y rotation, enables the zoom and rotate
    /// controllers, hides the neighbours and fires the free-mode event, which IndexEnviromentCtrl
    /// also listens to.
    /// </summary>
    void EnterFreeOpMode()
    {
        ResetPRS();
        showMode = ShowMode.ModelFreeOp;
        EnableModelRotateY(false);
        GetComponent<StoneZoomCtrl>().enabled = true;
        GetComponent<StoneRotateCtrl>().enabled = true;

        DisplayModelInfo.Node prev = Singleton<DisplayModelInfo>.Instance.PreModel;
        if (prev != null)
            prev.model.SetActive(false);

        DisplayModelInfo.Node next = Singleton<DisplayModelInfo>.Instance.NxtModel;
        if (next != null)
            next.model.SetActive(false);

        GlobalEvent.fire(ID.display_model_freemode, this, true);
    }

    /// <summary>
    /// Undoes EnterFreeOpMode step by step: it restores display mode and Y rotation, disables the
    /// controllers and shows the neighbours again.
    /// </summary>
    void ExitFreeOpMode()
    {
        ResetPRS();
        showMode = ShowMode.ModelDisplay;
        EnableModelRotateY(true);
        GetComponent<StoneZoomCtrl>().enabled = false;
        GetComponent<StoneRotateCtrl>().enabled = false;

        DisplayModelInfo.Node prev = Singleton<DisplayModelInfo>.Instance.PreModel;
        if (prev != null)
            prev.model.SetActive(true);

        DisplayModelInfo.Node next = Singleton<DisplayModelInfo>.Instance.NxtModel;
        if (next != null)
            next.model.SetActive(true);

        GlobalEvent.fire(ID.display_model_freemode, this, false);
    }

    /// <summary>
    /// Applies to every model in the list, not only the three visible ones; models without a
    /// RotateYAxis component are skipped.
    /// </summary>
    void EnableModelRotateY(bool b)
    {
        for (int i = 0; i < Singleton<DisplayModelInfo>.Instance.Infos.Count; ++i)
        {
            RotateYAxis rotate = Singleton<DisplayModelInfo>.Instance.Infos[i].model.GetComponent<RotateYAxis>();
            if (rotate != null)
            {
                rotate.EnableRotate(b);
            }
        }
    }

    /// <summary>
    /// Resets this manager object's own local position, scale and rotation, not those of the
    /// models.
    /// </summary>
    void ResetPRS()
    {
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
        transform.localRotation = Quaternion.identity;
    }

}
