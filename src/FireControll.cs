/*
 * Runs the fire-blowing step. Init subscribes onMicroPhoneInput to microphone volume events,
 * enables the microphone and starts FirePot. Each frame, FirePot raises or lowers the shared
 * sliderValue depending on whether the latest volume reaches cMinRaiseDB, and mirrors it to the
 * material's _Fire_Power, the progress bar and the camera distortion. The bellows button raises
 * the same value with a tween. Once the value is within 0.001 of 1, the coroutine releases the
 * microphone and schedules stepFinish, which plays the finished effects and asks InitProcessScene
 * for the success panel.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using qhUtil;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FireControll : MonoBehaviour
{
    //控制笔刷的颜色显示
    public Material changeMat;



    /// <summary>
    /// 吹动火的程度
    /// </summary>
    const float cBlowIndex = 0.7f;
    /// <summary>
    /// 吹动的最小分贝
    /// </summary>
    const float cMinRaiseDB = 60;


    /// <summary>
    /// 吹动火完成度的时间间隔
    /// </summary>
    const float cPassTime = 2;


    /// <summary>
    /// Latest volume from the microphone event; read both for the blow sound and for the progress
    /// rate.
    /// </summary>
    private float curDB;

    private GameObject sliderObj;//制作时显示的进度条

    public GameObject sliderObject;//制作时显示的进度条的预设
    private Slider progressBar;//火完成度进度条
    public ParticleSystem fireEffect;//火焰点燃时的特效
    public ParticleSystem startEffect;//火焰燃烧完成时的特效

    private DistortionScript noiseScript;

    public static FireControll Instance;

    public AudioSource fireBackGround;

    public AudioSource blowSound;
    public AudioSource starVoice;

    public GameObject btnPilaohu;

    public Sprite spPilaohuUp;
    public Sprite spPilaohudown;

    public AudioClip blowTailClip;

    public AudioClip blowClip;

    private float sliderValue;

    private static UnityAction ey;

    void Start()
    {
        Instance = this;
        btnPilaohu.GetComponent<Button>().onClick.AddListener(OnBtnPilaohuClick);
    }
    public void Reset(int stepIndex, string[] param)
    {
        curDB = 0;

        changeMat.SetFloat("_Fire_Power", 0);
        sliderValue = 0;
    }

    void OnDestroy()
    {
        Instance = null;
    }
    public void Init()
    {
        fireBackGround.enabled = false;
        blowSound.enabled = true;
        qhEvent.GlobalEvent.subscribe<WB_Microphone>(qhEvent.ID.input_microphone, onMicroPhoneInput);
        qhUtil.Misc.EnableMicrophone();
        InteractTest.isRecording = true;
        changeMat.SetFloat("_Fire_Power", 0);

        StartCoroutine(FirePot());

        showProgressBar();



        Vector3 pos = new Vector3(transform.position.x, transform.position.y + 0.3f, transform.position.z);
        InitProcessScene.Instance.showHand(4, pos);

        noiseScript = Camera.main.GetComponent<DistortionScript>();
        if (noiseScript != null)
        {
            noiseScript.DistortStrength = 0;
            noiseScript.enabled = true;
        }

        startEffect.Stop();
        startEffect.gameObject.SetActive(false);
        fireEffect.gameObject.SetActive(true);

        fireBackGround.loop = true;
        fireBackGround.enabled = false;
    }

    bool  onMicroPhoneInput(object sender, WB_Microphone t)
    {
        curDB = t.mVolume;
        if (curDB > cMinRaiseDB)
        {
            // Starts the blow clip only when another clip is set or nothing is playing, so steady
            // loud input does not restart it on every event.
            if (blowSound.clip != blowClip || !blowSound.isPlaying)
            {
                blowSound.loop = false;
                blowSound.volume = 0.6f;
                blowSound.clip = blowClip;
                Debug.Log("play blow voice");
                blowSound.Play();
                // CancelInvoke without arguments drops every pending Invoke on this component, so
                // only the tail playback from the latest start stays scheduled; PlayTailBlow then
                // loops blowTailClip after blowClip ends.
                CancelInvoke();
                Invoke("PlayTailBlow", blowSound.clip.length);
            }
        }

        return true;
    }

    void PlayTailBlow()
    {
        blowSound.loop = true;
        blowSound.clip = blowTailClip;
        blowSound.Play();
    }




    IEnumerator FirePot()
    {
        btnPilaohu.SetActive(true);
        while ((1f - sliderValue) > 0.001)
        {
            // Mathf.Sign returns 1 for zero, so a volume equal to cMinRaiseDB still counts as
            // blowing. At a steady 60 fps the value moves by 0.7/60 ≈ 0.0117 per frame, so about
            // 1.43 s of continuous blowing fills the bar from 0.
            sliderValue += Mathf.Sign(curDB - cMinRaiseDB) * cBlowIndex * Time.deltaTime;
            // The floor of -0.1 limits how much silence can build up: at most 0.1/0.7 ≈ 0.14 s of
            // blowing is spent climbing back to zero.
            if (sliderValue < -0.1f)
            {
                sliderValue = -0.1f;
            }

            //显示颜料，但是没有显示火焰
            if (sliderValue > 0.0001)
            {
                // Visuals update only while the value is positive, so negative values leave the
                // material, bar and distortion at their last shown state.
                changeMat.SetFloat("_Fire_Power", sliderValue);
                progressBar.value = sliderValue;
                if (noiseScript != null)
                {
                    // Distortion stays at one hundredth of the progress, reaching 0.01 at
                    // completion.
                    noiseScript.DistortStrength = sliderValue / 100;
                }
            }

            yield return null;
        }
        btnPilaohu.SetActive(false);
        changeMat.SetFloat("_Fire_Power", 1);
        blowSound.Stop();
        //快速移动到最后的状态
        qhUtil.Misc.DisableMicrophone();
        InteractTest.isRecording = false;
        qhEvent.GlobalEvent.unsubscribe<WB_Microphone>(qhEvent.ID.input_microphone, onMicroPhoneInput);

        // The 2.5 s delay keeps the full-power fire on screen before stepFinish switches to the
        // finished state.
        Invoke("stepFinish", 2.5f);
    }


    /// <summary>
    /// step : 4  即火焰吹完
    /// </summary>
    void stepFinish()
    {
        StatisticsUtils.GLogSuccessTechStove(this);

        //显示完成后的状态
        changeMat.SetFloat("_Fire_Power", 0);//展示显示出制作东西的动画
        startEffect.gameObject.SetActive(true);
        startEffect.Play();
        starVoice.Play();

        //停止火焰特效
        fireEffect.gameObject.SetActive(false);
        if (noiseScript != null)
        {
            noiseScript.enabled = false;//关闭失真特效
        }
        blowSound.Stop();
        //滚动字幕消失
        Destroy(sliderObj);
        MusicControl._instance.UnPause();

        InitProcessScene.Instance.SetCameraPos(9, () =>
         {
             InitProcessScene.Instance.showPotFireSuccess();
         });
    }

    void showProgressBar()
    {
        // Parents the bar to the object named "Canvas"; stepFinish destroys this instance.
        sliderObj = Instantiate(sliderObject, GameObject.Find("Canvas").transform);
        progressBar = sliderObj.GetComponent<Slider>();
    }


    void OnBtnPilaohuClick()
    {
        btnPilaohu.GetComponent<Image>().sprite = spPilaohudown;
        // The tween writes sliderValue directly, so FirePot continues from the raised value. A
        // click with the bar at 0.9 tweens to 1.11, and the loop then ends because 1 - sliderValue
        // is no longer above 0.001.
        DOTween.To((x) =>
        {
            sliderValue = x;
            progressBar.value = sliderValue;
        },
        progressBar.value, progressBar.value + 0.21f, 0.5f).SetEase(Ease.OutQuad)
        .OnComplete(() =>
        {
            btnPilaohu.GetComponent<Image>().sprite = spPilaohuUp;
        });
    }
}
