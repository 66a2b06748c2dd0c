/*
 * Runs the net-scooping step, which starts only after mometerControll.finishStep is set. A click
 * moves the net to startTrans and sets onThePot. From then on, OnDrag moves it along y only,
 * between endTrans and startTrans, tilting it with depth and playing ripple and clips. Touching
 * endTrans sets netInWater, and later handling shows dirt on the net. Release snaps the net back
 * and, once dirt is on it, schedules goToNextStep. That method hides the net, sets the static
 * finishStep and chains knowledge page 4, front page 5 and camera 5. Reset restores the start
 * state for a replay.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using qhAudioSource;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class NetControll : MonoBehaviour,IPointerClickHandler,IDragHandler,IEndDragHandler
{
   public ParticleSystem waterRipple;
   public GameObject dirty;

   public Transform startTrans;
   public Transform endTrans;
   /// <summary>
   /// True once the net is clicked into place; until then drags are ignored and further clicks do
   /// nothing.
   /// </summary>
   private bool onThePot;
   private int count;
   private bool netInWater;
   public static NetControll Instance;
 
   public AudioSource _audioSource;
   public AudioClip[] _clipArr;
   private Vector3 originalPos ;
   private Quaternion originalRot;
   public static bool finishStep = false;
   public GameObject dirtOnNET;
   /// <summary>
   /// Lets the lift-out clip play once per dip while dragging; it is cleared each time a dip is
   /// handled.
   /// </summary>
   private bool hasPlayedOutVoiceAfterOutWater = false;
   private bool checking = false;
   private void Start()
   {
      Instance = this;
      originalPos = this.transform.position;
      originalRot = this.transform.rotation;
      dirty.SetActive(true);
      dirtOnNET.SetActive(false);
      _audioSource.volume = 0.4f;
   }
   /// <summary>
   /// Restores position, rotation, flags and dirt visibility taken in Start, so the step can be
   /// replayed from its start.
   /// </summary>
   public void Reset(int stepIndex, string[] param)
   {
      this.gameObject.SetActive(true);
      finishStep = false;
      this.transform.position = originalPos;
      this.transform.rotation = originalRot;
      netInWater = false;
      onThePot = false;
      waterRipple.Stop();
      dirty.SetActive(true);
      dirtOnNET.SetActive(false);
      checking = false;
   }

   private void OnDestroy()
   {
      Instance = null;
      finishStep = false;
      checking = false;
   }

  public void OnPointerClick(PointerEventData eventData)
   {
      if (!mometerControll.finishStep )
      {
         Debug.Log("您还没完成量浓度，不可以用筛子去杂质");
         return;
      }
      if (!onThePot)
      {
         this.transform.DOKill();
         this.transform.DOMove(startTrans.position, 1f);
         this.transform.DORotate(startTrans.rotation.eulerAngles, 1).OnComplete(() =>
         {

         });
         InitProcessScene.Instance.SetCameraPos(3, () =>
         {
            InitProcessScene.Instance.showHand(3,this.transform.position);
            InitProcessScene.Instance.setCameraFinish = null;
         });
         onThePot = true;
      }
   }

   public void OnEndDrag(PointerEventData eventData)
   {
      if (onThePot)
      {
         if (netInWater)
         {
            dirty.SetActive(false);
            dirtOnNET.SetActive(true);
            // _clipArr[1] is the clip played when lifting out; _clipArr[0] is played while moving
            // down below y 0.62.
            if (_audioSource.clip != _clipArr[1])
            {
               _audioSource.clip = _clipArr[1];
            }

            if (!_audioSource.isPlaying)
            {
               Debug.Log("PLUG OUT VOICE1");
               _audioSource.Play();
            }
         }

         if (dirtOnNET.activeSelf)
         {
            if (this.transform.position.y < 0.62f)
            {
               if (_audioSource.clip != _clipArr[1])
               {
                  _audioSource.clip = _clipArr[1];
               }

               if (!_audioSource.isPlaying)
               {
                  Debug.Log("PLUG OUT VOICE2");
                  _audioSource.Play();
               }
            }
            
         }
            
         // Release always snaps the net back to the top and level, whatever depth it was dragged
         // to.
         this.transform.position = startTrans.position;
         netInWater = false;
         this.transform.rotation = Quaternion.Euler(0f,0f,0f);
         if (dirtOnNET.activeSelf)
         {
            // Stops finishCheck and drops a call left by an earlier release, so goToNextStep runs
            // only once.
            StopAllCoroutines();
            CancelInvoke("goToNextStep");
            Invoke("goToNextStep",1f);
         }
      }
   }

   
   public void OnDrag(PointerEventData eventData)
   {
      if (onThePot)
      {
         // Going through screen space keeps the net's depth from the camera, so the drag delta
         // becomes a world move in that plane; x and z are then locked to startTrans.
         Vector3 pos = Camera.main.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(this.transform.position) + new Vector3(eventData.delta.x,eventData.delta.y,0f));
         pos.x = startTrans.position.x;
         pos.z = startTrans.position.z;
         if (pos.y < 0.62f)
         {
            if (!waterRipple.isPlaying)
            {
               Debug.Log("play water circle");
               waterRipple.Play();
            }

            // The plunge clip plays only on downward drag frames (negative delta.y).
            if (eventData.delta.y < 0f)
            {
               if (_audioSource.clip != _clipArr[0])
               {
                  _audioSource.clip = _clipArr[0];
               }
               if (!_audioSource.isPlaying)
               {
                  Debug.Log("PLUG IN VOICE");
                  _audioSource.Play();
               }
            }
         }
            

         // Within reach of endTrans the net counts as in water and y is pinned to endTrans; this
         // branch does not move the transform.
         if (pos.y - endTrans.position.y < 0.001)
         {
            netInWater = true;
            pos.y = endTrans.position.y;
         }
         else
         {
            if (pos.y - startTrans.position.y > 0.0001)
            {
               pos.y = startTrans.position.y;
            }

            this.transform.position = pos;
            if (netInWater)
            {
               dirtOnNET.SetActive(true);
               dirty.SetActive(false);
               if (!checking)
               {
                  StartCoroutine(finishCheck());
               }

               hasPlayedOutVoiceAfterOutWater = false;
            }
            else
            {
               // Tilt grows with depth: with start y 1.0, end y 0.5 and net at 0.75, perc is 0.5
               // and the net is rotated -25 degrees about x.
               float perc = (startTrans.position.y - this.transform.position.y) / (startTrans.position.y - endTrans.position.y);
               float curAngle = perc*50f;
               this.transform.rotation = Quaternion.Euler(-curAngle,0f,0f);
            }
            // Cleared each frame, so the dirt swap above happens once per touch of the bottom.
            netInWater = false;
            if (dirtOnNET.activeSelf)
            {
               if (this.transform.position.y > 0.62)
               {
                  if (_audioSource.clip != _clipArr[1])
                  {
                     _audioSource.clip = _clipArr[1];
                  }

                  // Both checks are needed: one waits for a clip still playing, the other stops
                  // the clip from repeating during the same lift.
                  if (!_audioSource.isPlaying&&!hasPlayedOutVoiceAfterOutWater)
                  {
                     _audioSource.Play();
                     hasPlayedOutVoiceAfterOutWater = true;
                  }
               }
            }
         }
            

         }
   }

   /**
    * 检测是否完成步骤
    */
   IEnumerator finishCheck()
   {
      checking = true;
      while (true)
      {
        
         if (this.transform.position.y - startTrans.position.y > 0.0001)
         {
            Invoke("goToNextStep",1);
            checking = true;
            yield break;
         }
         yield return null;
      }
   }

   private void goToNextStep()
   {
      dirty.SetActive(false);
      // The net is hidden before the pages appear, so it can't be dragged during the transition.
      this.gameObject.SetActive(false);
      StopAllCoroutines();
      finishStep = true;
      MsgInfo info = InitProcessScene.Instance.showKnowlegePage(4);
      // Assigned after the page is shown; this works because MsgInfo reads onFadeOut only when its
      // Hide fade completes.
      info.onFadeOut = () =>
      {
         Debug.Log("finish net step!Next swim the pot");
         InitProcessScene.Instance.ShowFrontPage(5, () =>
         {
          
            InitProcessScene.Instance.SetCameraPos(5, () =>
            {
               
               // The hand is shown 0.3 above the AddColorControll object to point the user at the
               // next step.
               Vector3 pos = new Vector3(AddColorControll.Instance.transform.position.x,AddColorControll.Instance.transform.position.y+0.3f,AddColorControll.Instance.transform.position.z);
               InitProcessScene.Instance.showHand(0, pos);
            });
         });
      };
      
   }
}
