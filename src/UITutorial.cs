using System.Collections.Generic;
using qhEvent;
using qhInput;
using dorlaTor;
using qhUtil;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Touch hints for tutorial 1. Up/down is shown first, then left/right, then the zoom hand.
/// </summary>
public class UITutorial : ModelController
{
  public static bool EnteredFirstTutorial = false;

  private TutorialState state;

  //아이콘
  public GameObject[] tutorialHits; //0 손, 1 위 2 오른, 3 odp 평가(1), 4 펜/지우개(2)
  public GameObject txtT1Des;

  enum TutorialState
  {
    ShowUpAndDown, // tutorial 1
    ShowLeftAndRight, // tutorial 1
    ShowZoomHand, // tutorial 1

  }
  // Use this for initialization
  void Start()
  {
    // The component is only active during tutorial 1 and otherwise disables itself.
    if (Singleton<CharInfo>.Instance.GetCurrentTutorial() == 1)
    {
      // Refreshes the stored day time, so the first real visit to the order button does not count
      // as a new day.
      Singleton<CharInfo>.Instance.RefreshTime();
      EnteredFirstTutorial = true;
      state = TutorialState.ShowUpAndDown;
      ShowHintSign(true, true);//표시 킴
      txtT1Des.SetActive(true);
    }
    else
    {
      this.GetComponent<UITutorial>().enabled = false;
    }
  }

  /// <summary>
  /// The hint hides while the finger is down. During left/right, the description text is also
  /// removed.
  /// </summary>
  override public void injectTouchBegin(ArgTouch t)
  {
    if (state == TutorialState.ShowUpAndDown)
    {
      ShowHintSign(true, false);//표시 끔
    }
    else if (state == TutorialState.ShowLeftAndRight)
    {
      ShowHintSign(false, false);//표시 끔
      txtT1Des.SetActive(false);
    }

  }

  /// <summary>
  /// Releasing after an up/down touch moves to left/right, and releasing after a left/right touch
  /// moves to the zoom step and shows the zoom hand.
  /// </summary>
  override public void injectTouchEnd(List<ArgTouch> tl)
  {
    if (state == TutorialState.ShowUpAndDown)
    {
      ShowHintSign(false, true);//표시 킴
      state = TutorialState.ShowLeftAndRight;
    }
    else if (state == TutorialState.ShowLeftAndRight)
    {
      tutorialHits[0].SetActive(true);
      state = TutorialState.ShowZoomHand;
    }
  }

  /// <summary>
  /// Index 1 is the up/down hint and index 2 is the left/right hint, as listed for tutorialHits.
  /// </summary>
  private void ShowHintSign(bool isUpAndDown, bool isActive)
  {
    if (isUpAndDown)
    {
      tutorialHits[1].SetActive(isActive);
    }
    else
    {
      tutorialHits[2].SetActive(isActive);
    }
  }
}
