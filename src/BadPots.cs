/*
 * On click, plays a sound and shows the pot message numbered mentionLine, unless a GoodPots choice
 * (GoodPots.choosed) has already been made.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class BadPots : MonoBehaviour, IPointerClickHandler {

    public AudioSource _aduio;
    public int mentionLine;
    // Use this for initialization
    void Start () {
		
	}

    public void OnPointerClick(PointerEventData eventData)
    {
        if (GoodPots.choosed != null)
        {
            return;
        }
        _aduio.volume = 0.6f;
        _aduio.Play();
        InitProcessScene.Instance.showPotMsg(mentionLine);
    }
}
