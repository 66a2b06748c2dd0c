/*
 * Defines the serializable order record and sets the order button's image and red notice sign from
 * saved progress.
 */
using dorlaTor;
using UnityEngine;

[System.Serializable]
public class Order
{
  public string namePath;
  public string nameTitle;
  public bool hasColor;
  public int colorId;
  public string orderID;
  public string tradeInfo;

  public Order(string namePath, string nameTitle, bool hasColor = true)
  {
    this.namePath = namePath;
    this.nameTitle = nameTitle;
    this.hasColor = hasColor;
    colorId = 0;
    if (hasColor)
    {
      // Integer Random.Range excludes the upper bound, so colour orders get an id from 53 to 64;
      // colourless orders keep 0.
      colorId = UnityEngine.Random.Range(53, 65);
    }
  }
}

public class UIbtnOrder : MonoBehaviour
{
  public GameObject imgRedSign;
  int oldDayTime;
  int newDayTime;
  int maxOrderNum = 3;

  void Start()
  {
    // The stored time must be read before RefreshTime updates it; a later value resets the
    // finished-order count below.
    oldDayTime = Singleton<CharInfo>.Instance.GetTime();
    newDayTime = Singleton<CharInfo>.Instance.RefreshTime();
    if (!IsTutorialEnd())
    {
      gameObject.GetComponent<MultiLangImage>().setId(53);
    }
    else
    {
      gameObject.GetComponent<MultiLangImage>().setId(5);
    }

    if (IsTimeUpdated())
    {
      Singleton<CharInfo>.Instance.RefreshFinishedOrder();
    }

    // The red sign shows while fewer than three orders are finished or the tutorial isn't over.
    if ((Singleton<CharInfo>.Instance.GetFinishedOrderNum() < maxOrderNum) || !IsTutorialEnd())
    {
      imgRedSign.SetActive(true);
    }
    else
    {
      imgRedSign.SetActive(false);
    }
  }

  bool IsTimeUpdated()
  {
    return oldDayTime < newDayTime;
  }

  bool IsReachedMaxOrderNum()
  {
    if (Singleton<CharInfo>.Instance.GetFinishedOrderNum() >= maxOrderNum)
      return true;

    return false;
  }

  bool IsTutorialEnd()
  {
    return Singleton<CharInfo>.Instance.IsTutorialEnd();
  }
}
