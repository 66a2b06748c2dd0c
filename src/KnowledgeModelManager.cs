/*
 * Shows KnowledgeModelInfo's models as a horizontal carousel: the current model sits at the local
 * origin, the previous and next models one cameraWidth to each side, and all others are hidden. In
 * display mode, horizontal drags slide all three. When a neighbour nears the centre, the index
 * switches and a new neighbour is placed. On touch end a coroutine slides them back into place. A
 * click on any collider toggles free mode, which enables the zoom and rotate components, hides the
 * neighbours and splits the model. Global events request next and previous models and set layer
 * visibility. isRunAnim blocks input while a slide runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using qhInput;
using qhEvent;
using qhUtil;


public class KnowledgeModelManager : ModelController
{
    enum ShowMode
    {
        ModelDisplay,
        ModelFreeOp
    }

    /// <summary>
    /// Time window handed to Misc.GetFinalTurningPoint when a touch ends.
    /// </summary>
    const float cTouchBackTraceTime = 0.5f;
    /// <summary>
    /// A tap within 0.5 of the last accepted tap, by Time.time, is ignored.
    /// </summary>
    const float cMinClickInterval = 0.5f;
    /// <summary>
    /// A page turns when the neighbour's distance from the origin drops below twice the current
    /// model's offset. With cameraWidth 10 and the current model dragged to -3.4, the next model
    /// sits at 6.6, which is below 6.8, so the turn happens.
    /// </summary>
    const float cPageTurnCriticalPercent = 2f;
    
    ShowMode  showMode;
    /// <summary>
    /// Spacing between neighbouring models, measured once in Awake from the main camera.
    /// </summary>
    float     cameraWidth;
    
    float lastClickTime;
    /// <summary>
    /// True from the moment modelPosAnimBack is started until it finishes; clicks and next or
    /// previous events are ignored meanwhile.
    /// </summary>
    bool  isRunAnim;
    
    StoneZoomCtrl zoomCtrl;
    StoneRotateCtrl rotateCtrl;
    AudioSource audioSource;


    void Awake()
    {
        base.Awake();
        
        cameraWidth = getCameraWidth();

        // Subscribed in Awake and removed in OnDestroy with the same handlers.
        GlobalEvent.subscribe<object>(ID.display_model_last, onShowLastModel);
        GlobalEvent.subscribe<object>(ID.display_model_next, onShowNextModel);
        GlobalEvent.subscribe<bool[]>(ID.display_model_layout_toggle, onToggleState);
    }

    void OnDestroy()
    {
        base.OnDestroy();
        
        GlobalEvent.unsubscribe<object>(ID.display_model_last, onShowLastModel);
        GlobalEvent.unsubscribe<object>(ID.display_model_next, onShowNextModel);
        GlobalEvent.unsubscribe<bool[]>(ID.display_model_layout_toggle, onToggleState);
    }

    void Start()
    {
        resetCurrent3ModelPos();

        setLayoutToggleVisible();
    }

    /// <summary>
    /// Nodes are matched by reference against the full list, so every model that is not current,
    /// previous or next is deactivated.
    /// </summary>
    void resetCurrent3ModelPos()
    {
        KnowledgeModelInfo.Node cur = KnowledgeModelInfo.Instance.CurModel;
        KnowledgeModelInfo.Node prv = KnowledgeModelInfo.Instance.PreModel;
        KnowledgeModelInfo.Node nxt = KnowledgeModelInfo.Instance.NxtModel;

        var infos = KnowledgeModelInfo.Instance.Infos;
        for (int i=0; i<infos.Count; ++i)
        {
            if (cur == infos[i])
            {
                cur.model.transform.localPosition = Vector3.zero;
                cur.model.SetActive(true);
            }
            else if (prv == infos[i])
            {
                prv.model.transform.localPosition = (Vector3.right * -1f) * cameraWidth;
                prv.model.SetActive(true);
            }
            else if (nxt == infos[i])
            {
                nxt.model.transform.localPosition = (Vector3.right * 1f) * cameraWidth;
                nxt.model.SetActive(true);
            }
            else
            {
                infos[i].model.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Tells the layer toggles which of the four layers this model has; the order (tai, xiacai,
    /// you, shangcai) must match the order used by ShowLayout in onToggleState.
    /// </summary>
    void setLayoutToggleVisible()
    {
        // Reads the current model's SplitController, so it must run again after every index
        // switch.
        SplitController sc = getSplitController();
        bool[] visible = new bool[4]
        {
            sc.taiLayout!=null,
            sc.xiacaiLayout!=null,
            sc.youLayout!=null,
            sc.shangcaiLayout!=null,
        };

        GlobalEvent.fire<bool[]>(ID.display_model_layout_types, this, visible);
    }

    public override void injectClick(ArgTap t)
    {
        // The raycast result is checked only through hit.collider, and lastClickTime moves only
        // when something is hit.
        if ((Time.time - lastClickTime > cMinClickInterval) && isRunAnim == false)
        {
            RaycastHit hit;
            bool isHit = Physics.Raycast(Camera.main.ScreenPointToRay(t.mPosition), out hit);
            if (hit.collider != null)
            {
                // switch stonePage visible
                GlobalEvent.fire<bool>(ID.display_model_hide_helpimg, null, true);
                
                // Each accepted tap flips between the two modes.
                switch(showMode)
                {
                case ShowMode.ModelDisplay:
                    EnterFreeOpMode();
                    break;

                case ShowMode.ModelFreeOp:
                    ExitFreeOpMode();
                    break;
                }
                lastClickTime = Time.time;
            }
        }
    }

    public override void injectTouchMove(ArgTouch t)
    {
        // Drags are ignored in free mode, where the zoom and rotate components handle input.
        if (showMode != ShowMode.ModelDisplay)
            return;

        KnowledgeModelInfo.Node prv = KnowledgeModelInfo.Instance.PreModel;
        KnowledgeModelInfo.Node cur = KnowledgeModelInfo.Instance.CurModel;
        KnowledgeModelInfo.Node nxt = KnowledgeModelInfo.Instance.NxtModel;

        // Only drags that are mostly horizontal move the carousel.
        if (Mathf.Abs(t.mDeltaPosition.x) > Mathf.Abs(t.mDeltaPosition.y))
        {
            Vector3 initPos = cur.model.transform.localPosition;
            // The finger's horizontal delta is doubled in screen space before being converted back
            // to world space; the neighbours then get the same world offset.
            Vector3 curPos = Camera.main.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(initPos) + (Vector3.right * t.mDeltaPosition.x * 2f));

            cur.model.transform.localPosition = curPos;
            if (prv != null)
                prv.model.transform.localPosition += (curPos - initPos);
            if (nxt != null)
                nxt.model.transform.localPosition += (curPos - initPos);
            
            // check next model reach center
            if (t.mDeltaPosition.x < 0 && nxt != null)
            {
                if (nxt.model.transform.localPosition.magnitude < (curPos.magnitude*cPageTurnCriticalPercent))
                {
                    // After SwitchNext the old previous model is two steps back, so it is hidden.
                    // The captured nxt is now current, and the new next is placed one cameraWidth
                    // to its right.
                    if (prv != null)
                        prv.model.SetActive(false);

                    KnowledgeModelInfo.Instance.SwitchNext();
                    setLayoutToggleVisible();

                    KnowledgeModelInfo.Node newNxt = KnowledgeModelInfo.Instance.NxtModel;
                    if (newNxt != null)
                    {
                        newNxt.model.transform.localPosition = nxt.model.transform.localPosition + Vector3.right * cameraWidth;
                        newNxt.model.SetActive(true);
                    }
                }
            }

            // check previous model reach center
            if (t.mDeltaPosition.x > 0 && prv != null)
            {
                // Mirror of the next case: the old next model is hidden, and the new previous is
                // placed one cameraWidth left of the captured prv.
                if (prv.model.transform.localPosition.magnitude < (curPos.magnitude*cPageTurnCriticalPercent))
                {
                    if (nxt != null)
                        nxt.model.SetActive(false);

                    KnowledgeModelInfo.Instance.SwitchPrev();
                    setLayoutToggleVisible();

                    KnowledgeModelInfo.Node newPrv = KnowledgeModelInfo.Instance.PreModel;
                    if (newPrv != null)
                    {
                        newPrv.model.transform.localPosition = prv.model.transform.localPosition - Vector3.right * cameraWidth;
                        newPrv.model.SetActive(true);
                    }
                }
            }
        }
    }

    public override void injectTouchEnd(List<ArgTouch> tl)
    {
        if (showMode == ShowMode.ModelDisplay)
        {
            // tl must hold at least one touch. The vector runs from the last turning point to the
            // final touch position.
            int finalTPIdx = Misc.GetFinalTurningPoint(tl, cTouchBackTraceTime);
            ArgTouch finalTP = tl[finalTPIdx];

            Vector2 aftMoveVec = tl[tl.Count-1].mPosition - finalTP.mPosition;
            // A mostly downward finish in display mode starts no slide-back; any other finish
            // slides the models back at speed 18.
            if (aftMoveVec.y < 0 && Mathf.Abs(aftMoveVec.y) >= Mathf.Abs(aftMoveVec.x))
            {
                // do nothing
            }
            else
            {
                isRunAnim = true;
                StopAllCoroutines();
                StartCoroutine(modelPosAnimBack(18f));
            }
        }
        else if (showMode == ShowMode.ModelFreeOp)
        {            
            int finalTPIdx = Misc.GetFinalTurningPoint(tl, cTouchBackTraceTime);
            ArgTouch finalTP = tl[finalTPIdx];
            
            Vector2 aftMoveVec = tl[tl.Count-1].mPosition - finalTP.mPosition;
            if (aftMoveVec.y > 0 && Mathf.Abs(aftMoveVec.y) >= Mathf.Abs(aftMoveVec.x))
            {
            }
        }
    }

    /// <summary>
    /// Captures the three nodes once and moves them each frame by speed times deltaTime toward x 0.
    /// The loop stops when the remaining offset is no larger than the last step. With speed 18 and
    /// 0.02-second frames the step is 0.36, so x 1.0 becomes 0.64, then 0.28, and the loop stops.
    /// Exact positions are then snapped and the carousel is reset.
    /// </summary>
    IEnumerator modelPosAnimBack(float cAnimSpeed)
    {
        KnowledgeModelInfo.Node prev = KnowledgeModelInfo.Instance.PreModel;
        KnowledgeModelInfo.Node curr = KnowledgeModelInfo.Instance.CurModel;
        KnowledgeModelInfo.Node next = KnowledgeModelInfo.Instance.NxtModel;
        
        Vector3 moveVec = Vector3.zero;
        Vector3 cur;

        do
        {
            Vector3 initPos = curr.model.transform.localPosition;
            // The direction depends only on the current model's x sign; the neighbours move
            // rigidly with it.
            if (initPos.x < 0)
            {
                moveVec = Vector3.right * cAnimSpeed * Time.deltaTime;
            }
            else
            {
                moveVec = -Vector3.right * cAnimSpeed * Time.deltaTime;
            }

            curr.model.transform.localPosition += moveVec;
            if (prev != null)
                prev.model.transform.localPosition += moveVec;
            if (next != null)
                next.model.transform.localPosition += moveVec;

            yield return null;

            cur = curr.model.transform.localPosition;
        }
        while(Mathf.Abs(cur.x) > Mathf.Abs(moveVec.x));

        // sync end
        curr.model.transform.localPosition = Vector3.zero;
        if (prev != null)
            prev.model.transform.localPosition = -Vector3.right * cameraWidth;
        if (next != null)
            next.model.transform.localPosition = Vector3.right * cameraWidth;
        
        // Re-applies visibility for the whole list after snapping, then allows input again.
        resetCurrent3ModelPos();
        
        isRunAnim = false;
    }

    void EnterFreeOpMode()
    {
        // Resets this root's local transform so zoom and rotate start from identity; Exit does the
        // same so display mode is unscaled.
        ResetPRS();
        showMode = ShowMode.ModelFreeOp;
        setZoomRotateEnable(true);

        KnowledgeModelInfo.Node prv = KnowledgeModelInfo.Instance.PreModel;
        if (prv != null)
            prv.model.SetActive(false);
        
        KnowledgeModelInfo.Node nxt = KnowledgeModelInfo.Instance.NxtModel;
        if (nxt != null)
            nxt.model.SetActive(false);

        // Only the current model is split, because the neighbours were just hidden.
        getSplitController().Split();
        PlaySplitAudio();

        GlobalEvent.fire<bool>(ID.display_model_freemode, this, true); // modify: exit free op set false, here set true
    }

    void ExitFreeOpMode()
    {   
        ResetPRS();
        showMode = ShowMode.ModelDisplay;
        setZoomRotateEnable(false);

        KnowledgeModelInfo.Node prv = KnowledgeModelInfo.Instance.PreModel;
        if (prv != null)
            prv.model.SetActive(true);
        
        KnowledgeModelInfo.Node nxt = KnowledgeModelInfo.Instance.NxtModel;
        if (nxt != null)
            nxt.model.SetActive(true);
        
        // Restores the model's base view and re-shows the neighbours hidden on entering.
        getSplitController().ShowBase();

        GlobalEvent.fire<bool>(ID.display_model_freemode, this, false); // modify: exit free op set false, here set true
    }

    void ResetPRS()
    {
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
        transform.localRotation = Quaternion.identity;
    }

    void PlaySplitAudio()
    {
        // The AudioSource is cached on first use.
        if (audioSource == null)
        {
            audioSource = gameObject.GetComponent<AudioSource>();
        }

        audioSource.Play();
    }

    void setZoomRotateEnable(bool enable)
    {
        if (zoomCtrl == null)
        {
            zoomCtrl = GetComponent<StoneZoomCtrl>();
        }
        if (rotateCtrl == null)
        {
            rotateCtrl = GetComponent<StoneRotateCtrl>();
        }
        zoomCtrl.enabled = enable;
        rotateCtrl.enabled = enable;
    }

    SplitController getSplitController()
    {
        int curModelIdx = KnowledgeModelInfo.Instance.CurModelIdx; 
        // Relies on this object's children being in the same order as KnowledgeModelInfo's index.
        GameObject model = transform.GetChild(curModelIdx).gameObject;

        return model.GetComponent<SplitController>();
    }

    float getCameraWidth()
    {
        float width = 0;

        // Takes the viewport's top-right corner at a depth equal to the camera's absolute z, then
        // mirrors it around the camera's x. With the camera at x 0 and the corner at x 5, the
        // width is 10.
        var corner = Camera.main.ViewportToWorldPoint(new Vector3(1, 1, Mathf.Abs(Camera.main.transform.position.z)));
        var minX = Camera.main.transform.position.x - (corner.x - Camera.main.transform.position.x);
        var maxX = corner.x;
        width = maxX - minX;

        return width;
    }

    bool onShowNextModel(object sender, object e)
    {
        if (isRunAnim)
            return true;

        // The index switches first, so the new current model starts one cameraWidth away and
        // slides in at speed 60. The event is reported handled even when ignored.
        KnowledgeModelInfo.Instance.SwitchNext();
        setLayoutToggleVisible();
        
        isRunAnim = true;
        StopAllCoroutines();
        StartCoroutine(modelPosAnimBack(60f));

        return true;
    }

    bool onShowLastModel(object sender, object e)
    {
        if (isRunAnim)
            return true;

        KnowledgeModelInfo.Instance.SwitchPrev();
        setLayoutToggleVisible();

        isRunAnim = true;
        StopAllCoroutines();
        StartCoroutine(modelPosAnimBack(60f));

        return true;
    }

    bool onToggleState(object sender, bool[] states)
    {
        // The states follow the same order as setLayoutToggleVisible's array and need four
        // entries. Reset runs before ShowLayout is applied.
        SplitController sc = getSplitController();

        sc.Reset();

        sc.ShowLayout(
            states[0],
            states[1],
            states[2],
            states[3]);

        return true;
    }
}
