/*
 * Shows a number of star objects and broadcasts the new count through a global event whenever it
 * changes.
 */
using qhEvent;
using UnityEngine;
using UnityEngine.UI;

public class UIStarDisplay : MonoBehaviour
{
  public GameObject[] stars;
  [HideInInspector]
  public int currentDisplayedStars { get; set; }

  /// <summary>
  /// The first numStarDisplay stars are shown and the rest hidden, so the count must not exceed the
  /// array length; repeating the same count refreshes visibility without firing the event.
  /// </summary>
  public void DisplayStars(int numStarDisplay)
  {
    int previousNumStarDisplay = currentDisplayedStars;
    currentDisplayedStars = numStarDisplay;
    if (previousNumStarDisplay != currentDisplayedStars)
    {
      OnChangeStarEvent();
    }
    for (int i = 0; i < numStarDisplay; i++)
    {
      stars[i].SetActive(true);
    }
    for (int i = numStarDisplay; i < stars.Length; i++)
    {
      stars[i].SetActive(false);
    }
  }

  public void AddStar()
  {
    if (currentDisplayedStars < 10)
      DisplayStars(currentDisplayedStars + 1);
  }

  public void AddStar(int number)
  {
    if (currentDisplayedStars < 10)
      DisplayStars(Mathf.Min(currentDisplayedStars + number, 10));
  }

  public void RemoveStar()
  {
    if (currentDisplayedStars > 0)
      DisplayStars(currentDisplayedStars - 1);
  }

  void OnChangeStarEvent()
  {
    GlobalEvent.fire(ID._Order_OnStarChange, this.gameObject, currentDisplayedStars);
  }
}
