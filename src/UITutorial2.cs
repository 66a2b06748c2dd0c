/*
 * Walks the player through the first tutorial's order by lighting one pointer image at a time,
 * each step advanced by a global event from the making process. The component stays active only
 * while tutorial progress is 1, where it also hides the burn button, locks the draw button and
 * shows an intro message; otherwise it disables itself. The first four handlers act only in their
 * own step, so events arriving early are ignored.
 */
using qhEvent;
using dorlaTor;
using qhUtil;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UITutorial2 : MonoBehaviour, IPointerDownHandler
{
  public GameObject imgPointer1, imgPointer2, imgPointer3, imgPointer4;
  public GameObject btnBurn, btnDecalBurn, btnDraw;
  public UIStarDisplay _starDisplay;
  TutorialState state;

  enum TutorialState
  {
    ShowPointer1, // tutorial 1
    ShowPointer2, // tutorial 2
    ShowPointer3, // tutorial 2
    ShowPointer4 // tutorial 2
  }

  void Start()
  {
    if (Singleton<CharInfo>.Instance.GetCurrentTutorial() == 1)
    {
      btnBurn.SetActive(false);
      btnDraw.GetComponent<Button>().interactable = false;
      msgBox.Show(
          LangManager.GetTextItem(208),
          LangManager.GetTextItem(233),
          new msgBox.ButtonArg[]
          {
          msgBox.ButtonArg.Ack()
          }
        );

      state = TutorialState.ShowPointer1;
      GlobalEvent.subscribe<int>(ID._Order_OnStarChange, TriggerHint);
      GlobalEvent.subscribe<int>(ID.makeprocess_onglazecolorchange, DisableImgPointer1);
      GlobalEvent.subscribe<string>(ID.makeprocess_shownarrowtexturepanel, DisableImgPointer2);
      GlobalEvent.subscribe<int>(ID.makeprocess_setnarrowtexture_success, DisableImgPointer3);
      GlobalEvent.subscribe<string>(ID.makeprocess_ongotoburn, DisableImgPointer4);
    }
    else
    {
      this.GetComponent<UITutorial2>().enabled = false;
    }
  }
  void OnDestroy()
  {
    GlobalEvent.unsubscribe<int>(ID._Order_OnStarChange, TriggerHint);
    GlobalEvent.unsubscribe<int>(ID.makeprocess_onglazecolorchange, DisableImgPointer1);
    GlobalEvent.unsubscribe<string>(ID.makeprocess_shownarrowtexturepanel, DisableImgPointer2);
    GlobalEvent.unsubscribe<int>(ID.makeprocess_setnarrowtexture_success, DisableImgPointer3);
    GlobalEvent.unsubscribe<string>(ID.makeprocess_ongotoburn, DisableImgPointer4);
  }
  bool TriggerHint(object sender, int star)
  {
    // More than 6 stars unlocks drawing and shows the first pointer.
    if (state == TutorialState.ShowPointer1 && star > 6)
    {
      state = TutorialState.ShowPointer2;
      imgPointer1.SetActive(true);
      btnDraw.GetComponent<Button>().interactable = true;
    }
    return true;
  }

  bool DisableImgPointer1(object sender, int colorId)
  {
    if (state == TutorialState.ShowPointer2)
    {
      imgPointer1.SetActive(false);
      // The decal burn button stays hidden until a narrow texture has been set in
      // DisableImgPointer3.
      btnDecalBurn.SetActive(false);
      imgPointer2.SetActive(true);
      state = TutorialState.ShowPointer3;
    }
    return true;
  }
  bool DisableImgPointer2(object sender, string s)
  {
    if (state == TutorialState.ShowPointer3)
    {
      imgPointer2.SetActive(false);
      imgPointer3.SetActive(true);
      state = TutorialState.ShowPointer4;
    }
    return true;
  }
  bool DisableImgPointer3(object sender, int s)
  {
    // The step isn't advanced here, so every later texture-set event repeats these actions.
    if (state == TutorialState.ShowPointer4)
    {
      imgPointer3.SetActive(false);
      btnDecalBurn.SetActive(true);
      imgPointer4.SetActive(true);
    }
    return true;
  }
  bool DisableImgPointer4(object sender, string s)
  {
    // Runs at any step once the burn event fires.
    imgPointer4.SetActive(false);
    return true;
  }

  public void OnPointerDown(PointerEventData eventData)
  {
  }
}
