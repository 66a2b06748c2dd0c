/*
 * Handles the step that must end before the net step. A click lifts the object from the desk to
 * startTrans; when that move completes, a progress slider is created under the Canvas and dragging
 * is allowed. OnDrag moves it only along y, between endTrans and startTrans, and within 0.01 of
 * endTrans it counts as in water. Update fills the slider while it stays there. After finishTime
 * of accumulated time it sets the static finishStep, which NetControll checks, and hides itself.
 * It then chains knowledge page 3, front page 4 and camera 4, pointing the hand at the net.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class mometerControll : MonoBehaviour,IPointerClickHandler,IDragHandler,IEndDragHandler
{
   public ParticleSystem waterRipple;
   public GameObject sliderObject;
   public Transform startTrans;
   public Transform endTrans;
   private bool onThePot;
   /// <summary>
   /// Accumulated time in water; releasing the drag does not reset it, so progress carries over
   /// between dips until Reset.
   /// </summary>
   private float curTime;

   private const float finishTime = 2;
   private Slider progressBar;
   private bool mometerInWater;
   private GameObject sliderObj;
   private Vector3 originalPos ;
   private Quaternion originalRot;
   public static mometerControll Instance;
   /// <summary>
   /// Makes the first click the only one that acts; later clicks find it false.
   /// </summary>
   private bool onTheDesk = true;
   public static bool finishStep = false;
   public  AudioSource _audioSource;
   private void Start()
   {
      originalPos = this.transform.position;
      originalRot = this.transform.rotation;
      Instance = this;
   }

   public void Reset(int stepIndex, string[] param)
   {
      this.gameObject.SetActive(true);
      finishStep = false;
      curTime = 0;
        this.transform.position = originalPos;
      this.transform.rotation = originalRot;
      mometerInWater = false;
      onTheDesk = true;
      onThePot = false;
      waterRipple.Stop();

   }

    private void OnDestroy()
    {
       Instance = null;
       finishStep = false;
    }
    
    private void showProgressBar()
   {
      // Looks up the object named "Canvas" by name at click time; the slider is destroyed when the
      // step finishes.
      sliderObj = Instantiate(sliderObject, GameObject.Find("Canvas").transform);
      progressBar = sliderObj.GetComponent<Slider>();
   }
   public void OnPointerClick(PointerEventData eventData)
   { 
      if (onTheDesk )
      {
         onTheDesk = false;
         this.transform.DOKill();
         this.transform.DOMove(startTrans.position, 1f);
         this.transform.DORotate(startTrans.rotation.eulerAngles, 1).OnComplete(() =>
         {
            showProgressBar();
            // Dragging is allowed only after the move completes, so a drag can't fight the tween.
            onThePot = true;
         });
         InitProcessScene.Instance.SetCameraPos(3, () =>
         {
            InitProcessScene.Instance.showHand(3,this.transform.position);
            InitProcessScene.Instance.setCameraFinish = null;
         });
      }
   }

   public void OnEndDrag(PointerEventData eventData)
   {
      if (!finishStep)
      {
         if (onThePot )
         {
            this.transform.position = startTrans.position;
            mometerInWater = false;
         }
      }
     
   }

   public void OnDrag(PointerEventData eventData)
   {
      if (!finishStep)
      {
         if (onThePot)
         {
            Vector3 pos = Camera.main .ScreenToWorldPoint(Camera.main.WorldToScreenPoint(this.transform.position) + new Vector3(eventData.delta.x,eventData.delta.y,0f));
            pos.x = startTrans.position.x;
            pos.z = startTrans.position.z;
            // Within 0.3 of endTrans the ripple starts, and the sound starts only on the frame the
            // ripple was not already playing.
            if (pos.y - endTrans.position.y < 0.3f)
            {
               if (!waterRipple.isPlaying)
               {
                  waterRipple.Play();
                  if (!_audioSource.isPlaying)
                  {
                     _audioSource.volume = 0.4f;
                     _audioSource.Play();
                  }
               }
            }
            if (pos.y - endTrans.position.y < 0.01f)
            {
               mometerInWater = true;
               pos.y = endTrans.position.y;
            }
            else
            {
               mometerInWater = false;
            }

            // Clamped at the top so the object can't be dragged above its start point.
            if (pos.y > startTrans.position.y)
            {
               pos.y = startTrans.position.y;
            }
            this.transform.position = pos;
         }
      }
     
   }

   void Update()
   {
      if (mometerInWater)
      {
         if (!finishStep)
         {
            // The 0.001 margin ends the timer despite float drift; at 60 fps each frame adds about
            // 0.0167 s, so the bar is at 0.5 after 1 s and the step ends after about 120 frames in
            // water.
            if (finishTime - curTime > 0.001f)
            {
               curTime += Time.deltaTime;
               // progressBar exists here, because mometerInWater is set only while onThePot, which
               // is set in the same callback that creates the slider.
               progressBar.value = curTime / finishTime;
               if (!waterRipple.isPlaying)
               {
                  waterRipple.Play();
               }
            }
            else
            {
               finishStep = true;
               Destroy(sliderObj);
               this.gameObject.SetActive(false);
               MsgInfo info = InitProcessScene.Instance.showKnowlegePage(3);
              // Assigned after showing; MsgInfo reads onFadeOut only when it finishes hiding.
              info.onFadeOut = () =>
              {
                 InitProcessScene.Instance.ShowFrontPage(4, () =>
                 {
                    
                    InitProcessScene.Instance.SetCameraPos(4, () =>
                    {
                       InitProcessScene.Instance.showHand(0,NetControll.Instance.transform.position);
                    });
                 });
                 
              };
            }
         }
      }
     
   }
}
