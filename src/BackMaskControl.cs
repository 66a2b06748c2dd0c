using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Tapping the backdrop closes every panel of the maker and resets its money and button state while
/// the maker is active.
/// </summary>
public class BackMaskControl : MonoBehaviour, IPointerClickHandler {
    public ColorMakeUIManager maker;
    public void OnPointerClick(PointerEventData eventData) {
        if (maker != null && maker.gameObject.activeSelf) {
            maker.HideAllPanel();
            maker.ResetMoneyAndButton();
        }

    }
    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
		
	}
}
