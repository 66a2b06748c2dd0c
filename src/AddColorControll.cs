/*
 * Runs the dipping step of the process. A click is accepted only after NetControll.finishStep is
 * set. It tweens the object over the pot, moves the camera, then shows a hand hint and a progress
 * slider. Dragging moves the object only up and down between endTrans and startTrans, with ripples
 * and sounds near the water. Update counts the time spent at the bottom, and after two seconds it
 * raises the static finishStep, swaps the material, returns the object and points the camera and
 * hand at ColorBrushControll.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
public class AddColorControll : MonoBehaviour, IPointerClickHandler,IDragHandler,IEndDragHandler {

    public ParticleSystem waterRipple;
    public GameObject sliderObject;
    public Transform startTrans;
    public Transform endTrans;
    /// <summary>
    /// Set true on the first accepted click, before the move tween ends, and from then on OnDrag
    /// and OnEndDrag respond.
    /// </summary>
    private bool onThePot=false;
    private float curTime = 0;
    /// <summary>
    /// Seconds of immersion required; Update feeds curTime / finishTime to the slider and shader,
    /// so after 1 second both read 0.5.
    /// </summary>
    private const float finishTime=2;
    private Slider progressBar;
    /// <summary>
    /// True only while the object sits clamped at endTrans height. Lifting it clears the flag but
    /// leaves curTime, so time adds up over several dips.
    /// </summary>
    private bool potInWater=false;
    /// <summary>
    /// Instance created by showProgressBar inside the camera callback and destroyed on completion;
    /// Update writes to its Slider every frame while dipping.
    /// </summary>
    private GameObject sliderObj;
    private Vector3 originalPos;
    private Quaternion originalRot;

    /// <summary>
    /// Assigned in Start and cleared in OnDestroy; the completion tween uses it to disable this
    /// component once the object is back in place.
    /// </summary>
    public static AddColorControll Instance;

    public Material originalMat;
    public AudioSource _audioSouce;
    /// <summary>
    /// Index 0 is the into-water sound, 1 the lifting-out sound and 2 the completion sound, so at
    /// least three clips are needed.
    /// </summary>
    public AudioClip[] clipArr;
    /// <summary>
    /// Set by OnDrag when the lift-out clip actually starts, so OnEndDrag does not play it a second
    /// time.
    /// </summary>
    private bool hasPlayedOutVoice = false;

    public MeshRenderer meshRender;
    public Material shiYouMat;

    void Start()
    {
        Instance = this;
        originalPos = transform.position;
        originalRot = transform.rotation;
        _audioSouce.volume = 0.4f;
    }

    /// <summary>
    /// Puts the step back to its first state so it can be replayed: it reactivates the object,
    /// restores the stored pose, stops the ripple, zeroes the mix and clears both the static
    /// finishStep and the drag flags.
    /// </summary>
    public void Reset(int stepIndex, string[] param)
    {
        gameObject.SetActive(true);
        finishStep = false;
        curTime = 0;
        transform.position = originalPos;
        transform.rotation = originalRot;
        potInWater = false;
        onThePot = false;
        waterRipple.Stop();
        SetMaterialMix(0);
        hasPlayedOutVoice = false;
        GetComponentInChildren<MeshRenderer>().material = originalMat;
    }

    void OnDestroy()
    {
        // Clearing the statics keeps a later scene load from seeing a stale instance or a step
        // already marked done.
        Instance = null;
        finishStep = false;
    }

    private void showProgressBar()
    {
        // The slider is parented to the object found by the name "Canvas".
        sliderObj = GameObject.Instantiate(sliderObject, GameObject.Find("Canvas").transform);
        progressBar = sliderObj.GetComponent<Slider>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // NetControll.finishStep gates this step behind the earlier ones; the log message is the
        // only feedback.
        if (!NetControll.finishStep)
        {
            Debug.Log("您还没完成前面的两个步骤，不可浸染缸");
            return;
        }
        if (!onThePot)
        {
            // Kills any running tweens first so the new move and rotate tweens start cleanly.
            transform.DOKill();
            transform.DOMove(startTrans.position, 1);
            transform.DORotate(startTrans.rotation.eulerAngles, 1).OnComplete(() => { });
            // Camera position 3 is requested; its callback clears setCameraFinish, shows the hand
            // at the first child and only then creates the progress bar.
            InitProcessScene.Instance.SetCameraPos(3, () =>
            {
                InitProcessScene.Instance.showHand(3, transform.GetChild(0).position);
                InitProcessScene.Instance.setCameraFinish = null;
                showProgressBar();
            });
            onThePot = true;
        }
    }

    /// <summary>
    /// On release, a dip counts as lifted if the object was at the bottom or below y 0.222. The
    /// lift-out clip plays unless it already has, then the object snaps back to startTrans, which
    /// stops Update's timer.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        if (!finishStep)
        {
            if (onThePot)
            {
                if (potInWater || transform.position.y < 0.222)
                {
                    if (!hasPlayedOutVoice) //未播放过
                    {
                        if (_audioSouce.clip != clipArr[1])
                        {
                            _audioSouce.clip = clipArr[1];
                        }
                        if (!_audioSouce.isPlaying)
                        {
                            Debug.Log("voice Out!");
                            _audioSouce.Play();
                        }
                    }
                }

                transform.position = startTrans.position;
                potInWater = false;
            }
        }
    }


    public void OnDrag(PointerEventData eventData)
    {
        if (!finishStep)
        {
            if (onThePot)
            {
                // Projects the current position to screen, adds the pointer delta and projects
                // back, so the object keeps its screen depth and follows the finger.
                Vector3 curPos = Camera.main.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(transform.position) + new Vector3(eventData.delta.x, eventData.delta.y, 0));
                curPos.x = startTrans.position.x;
                curPos.z = startTrans.position.z;
                // Within 0.4 units above the bottom the ripple runs. The entering clip plays only
                // while moving downward and before the object has reached the bottom.
                if (curPos.y - endTrans.position.y < 0.4f)
                { //播放水花
                    if (!waterRipple.isPlaying)
                    {
                        waterRipple.Play();
                    }
                    if (!potInWater)//第一次放入水面中播放
                    {
                        if (eventData.delta.y < 0) //往水里放时
                        {
                            if (_audioSouce.clip != clipArr[0])
                            {
                                _audioSouce.clip = clipArr[0];
                            }
                            if (!_audioSouce.isPlaying)
                            {
                                _audioSouce.Play();
                            }
                        }
                    }
                }
                // Anything within 0.001 of the bottom, or below it, is clamped to endTrans.y and
                // counts as in the water; for example endTrans.y 0 and a drag to -0.05 gives y 0.
                if (curPos.y - endTrans.position.y < 0.001)
                {
                    potInWater = true;
                    curPos.y = endTrans.position.y;
                }
                else
                { //拿出水中播放
                    // Leaving the bottom after being there plays the lift-out clip.
                    if (potInWater)
                    {
                        if (_audioSouce.clip != clipArr[1])
                        {
                            _audioSouce.clip = clipArr[1];
                        }
                        if (!_audioSouce.isPlaying)
                        {
                            Debug.Log("voice Out!");
                            _audioSouce.Play();
                            hasPlayedOutVoice = true;
                        }
                    }
                    potInWater = false;
                }
                // Caps the upward drag at the start height.
                if (curPos.y > startTrans.position.y)
                {
                    curPos.y = startTrans.position.y;
                }
                transform.position = curPos;

            }
        }
    }

    public void SetMaterialMix(float value)
    {
        // Renderer.material returns this renderer's own material instance, so the mix change does
        // not touch other objects sharing the asset.
        Material mcp = meshRender.material;
        if (mcp.HasProperty("_MixValue"))
        {
            mcp.SetFloat("_MixValue", value);
        }
        else
        {
            Debug.LogError("no mixvalue find in mat");
        }
    }

    void Update()
    {
        // Runs only during a dip and stops for good once finishStep is set, so the completion
        // branch executes once.
        if (potInWater && !finishStep)
        {
            if (!waterRipple.isPlaying)
            {
                waterRipple.Play();
            }
            // The check comes before the add, so the last step can overshoot slightly; for example
            // 1.99 plus a 0.0167 frame gives a ratio near 1.003 before the next frame completes.
            if (finishTime - curTime > 0.001)
            {

                curTime += Time.deltaTime;
                progressBar.value = curTime / finishTime;
                SetMaterialMix(curTime / finishTime);
            }
            else
            {
                SetMaterialMix(1);
                if (_audioSouce.clip != clipArr[2])
                {
                    _audioSouce.clip = clipArr[2];
                }
                if (!_audioSouce.isPlaying)
                {
                    Debug.Log("voice FINISH!");
                    _audioSouce.Play();
                }
                finishStep = true;
                // Raises the object to its original height at once, then the 1-second tween
                // carries it sideways home.
                transform.position = new Vector3(transform.position.x, originalPos.y, transform.position.z);
                transform.DOMove(originalPos, 1).OnComplete(() =>
                {
                    Instance.enabled = false;
                });
                Debug.Log("finish add color step.next color brush");
                // shiYouMat is assigned directly, so setting its _MixValue to 0 changes that
                // material asset itself.
                meshRender.material = shiYouMat;
                shiYouMat.SetFloat("_MixValue", 0);
                InitProcessScene.Instance.SetCameraPos(5, () =>
                {
                    InitProcessScene.Instance.showHand(0, ColorBrushControll.Instance.transform.position);
                });
                GameObject.Destroy(sliderObj);
            }
        }
    }
    /// <summary>
    /// Static and shared. Once true it blocks dragging and the timer until Reset or OnDestroy
    /// clears it.
    /// </summary>
    public static bool finishStep = false;

}
