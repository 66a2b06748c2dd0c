/*
 * Runs the rain step once ColorBrushControll.finishStep is set. StartRainThunder loops clip 4 for
 * 3 s, then StartRainThunder1 starts the rain particles, the flash loop and a fade-in of rain
 * audio on audioSource1. After another 0.5 s, StartThunder plays thunder, shows the hand and sets
 * hasRain. Only then does a click swap in the open umbrella, animate blend shape 0 to 100 and, 1 s
 * later, run PrepareForNext. That method sets finishStep and chains knowledge page 6, front page 7
 * and camera 7, moving the AddColorControll pot to cleanFeetPotPos and fading all sounds.
 * audioSource0 carries one-shot effects, 1 the rain and 2 the rain on the umbrella.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using qhAudioSource;
using UnityEngine;
using UnityEngine.EventSystems;
public class unbreallaControll : MonoBehaviour,IPointerClickHandler
{
   public GameObject openUnbrella;
   public static unbreallaControll Instance = null;
   public ParticleSystem rainEffect;
   public GameObject thunder;

   public MeshRenderer _render;
   public Collider _collider;

   public static bool finishStep;
   public Transform cleanFeetPotPos;

   public AudioClip[] audioClipsArr;
   public AudioSource audioSource0;
   public AudioSource audioSource1;
   public AudioSource audioSource2;
   /// <summary>
   /// Set by StartThunder; until then a click does nothing, even after the earlier step is done.
   /// </summary>
   private bool hasRain = false;
   private float shapeWeight;
   public SkinnedMeshRenderer skinMesh;

   public float speed = 5f;
   void Start()
   {
      rainEffect.gameObject.SetActive(false);
      Instance = this;
   }
   public void Reset(int stepIndex, string[] param)
   {
      this.gameObject.SetActive(true);
      _collider.enabled = true;
      _render.enabled = true;
      openUnbrella.SetActive(false);
      skinMesh.SetBlendShapeWeight(0,0f);
      finishStep = false;
      // All three sources go back to 0.6, because dieOutVoice leaves them at or near zero.
      audioSource1.volume = 0.6f;
      audioSource2.volume = 0.6f;
      audioSource0.volume = 0.6f;
      hasRain = false;
   }

   private void OnDestroy()
   {
      skinMesh.SetBlendShapeWeight(0,0);
      Instance = null;
      finishStep = false;
   }

   public void StartRainThunder()
   {
      if (!ColorBrushControll.finishStep)
      {
         Debug.Log("前面的步骤没完成，还没下雨，不可以打伞");
         return;
      }
      audioSource0.volume = 0.6f;
      audioSource0.clip = audioClipsArr[4];
      audioSource0.loop = true;
      audioSource0.Play();
      // Named Invoke calls run after the given seconds: 3 s here, then 0.5 s more for the thunder.
      Invoke("StartRainThunder1",3);
   }
   private void StartRainThunder1()
   {
      Debug.Log("打雷下雨哦哦~~");
      audioSource0.Stop();
      rainEffect.gameObject.SetActive(true);
      rainEffect.Play();
      StartCoroutine(ThunderEffect()); 
      Invoke("StartThunder",0.5f);
      audioSource1.clip = audioClipsArr[1];
      StartCoroutine(FadeAudio.FadeIn(audioSource1,1f,0.6f));
   }

   /// <summary>
   /// 闪电效果
   /// </summary>
   /// <returns></returns>
   IEnumerator ThunderEffect()
   {
      while (true)
      {
         // Each cycle gives three flashes of 0.1 s, 0.1 s apart, then a three-second pause.
         for (int i = 0; i < 3; i++)
         {
            thunder.SetActive(true);
            yield return new WaitForSeconds(0.1f);
            thunder.SetActive(false);
            yield return new WaitForSeconds(0.1f);
         }
         yield return new WaitForSeconds(3);
      }
   }

   private void StartThunder()
   {
      audioSource0.clip = audioClipsArr[0];
      audioSource0.loop = false;
      audioSource0.Play();
      // The hand points at the umbrella to prompt the click that opens it.
      InitProcessScene.Instance.showHand(0,this.transform.position);
      hasRain = true;
   }
   public void OnPointerClick(PointerEventData eventData)
   {
      if (!ColorBrushControll.finishStep)
      {
         Debug.Log("前面的步骤没完成，还没下雨，不可以打伞");
         return;
      }
      if (hasRain)
      {
         openUnbrella.SetActive(true);
         OpenUmbrella();
         // The closed model's collider and renderer are turned off, so it can't be clicked again
         // while open.
         _collider.enabled = false;
         _render.enabled = false;
         // The 1 s delay lets most of the opening animation play before the pages start.
         Invoke("PrepareForNext",1);
      }
     
   }

   void OpenUmbrella()
   {
      // The animation starts from the current weight, 0 after Reset.
      shapeWeight = skinMesh.GetBlendShapeWeight(0);
      StartCoroutine(open());
   }
   IEnumerator open()
   {
      audioSource0.clip = audioClipsArr[3];
      audioSource0.loop = false;
      audioSource0.Play();
      // Lerp alone would stop just short of 100, so the last hundredth is taken in one step and
      // the loop ends.
      while(shapeWeight<100f)
      {
         // Each frame closes a share of the gap: with speed 5 and deltaTime 0.02, t is 0.1, so the
         // weight goes 0, 10, 19, 27.1 and onward.
         shapeWeight = Mathf.Lerp(shapeWeight, 100f, Time.deltaTime*speed);
         if (100f - shapeWeight < 0.01f)
         {
            shapeWeight = 100f;
         }
         skinMesh.SetBlendShapeWeight(0, shapeWeight);
         // True only for weights from 99 up to just under 100; the rain sound moves from
         // audioSource1 to looping clip 2 on audioSource2.
         if ((int) shapeWeight == 99)
         {
            if (audioSource2.clip != audioClipsArr[2])
            {
               audioSource2.clip = audioClipsArr[2];
               audioSource2.loop = true;
            }
            if (!audioSource2.isPlaying)
            {
               audioSource1.Stop();
               audioSource2.volume = 0.6f;
               audioSource2.Play();
            }
            if (!rainEffect.gameObject.activeSelf)
            {
               rainEffect.gameObject.SetActive(true);
               rainEffect.Play();
            }
         }
         yield return null;
      }
   }

   private void PrepareForNext()
   {
      Debug.Log("clean feet prepare");
      MsgInfo info = InitProcessScene.Instance.showKnowlegePage(6);
      // finishStep is set before the page fades, so it is already true while the page is shown.
      finishStep = true;
      info.onFadeOut = () =>
      {
         InitProcessScene.Instance.ShowFrontPage(7, () =>
         {
            StartCoroutine(dieOutVoice());
            InitProcessScene.Instance.SetCameraPos(7, () =>
            {
               openUnbrella.SetActive(false);
               skinMesh.SetBlendShapeWeight(0,0f);
               rainEffect.gameObject.SetActive(false);
               // Ends the flash loop before the scene changes for the next step; this stops the
               // sound fade as well, so it is started again to finish.
               StopAllCoroutines();
               StartCoroutine(dieOutVoice());
               thunder.SetActive(false);
               InitProcessScene.Instance.showHand(0,cleanFeetControll.Instance.transform.position);
               // The AddColorControll component is turned off as its pot moves into place for the
               // feet-cleaning step.
               AddColorControll.Instance.enabled = false;
               cleanFeetControll.Instance.ChangePotMaterialToCleanFeet();
            });
            // The pot moves over 1 s, while the camera moves to view 7.
            AddColorControll.Instance.transform.DOLocalMove(cleanFeetPotPos.localPosition, 1);
            AddColorControll.Instance.transform.DOLocalRotate(cleanFeetPotPos.rotation.eulerAngles, 1);
         });
      };
   }

   /// <summary>
   /// Each source loses deltaTime/2 of volume per frame, so from 0.6 they reach zero in about 1.2
   /// s; the loop checks only audioSource0 before all three are stopped.
   /// </summary>
   IEnumerator dieOutVoice()
   {
      while (audioSource0.volume > 0)
      {
         audioSource0.volume -= (Time.deltaTime/2);
         audioSource1.volume -= (Time.deltaTime/2);
         audioSource2.volume -= (Time.deltaTime/2);
         yield return null;
      }
      audioSource0.Stop();
      audioSource1.Stop();
      audioSource2.Stop();
   }
}
