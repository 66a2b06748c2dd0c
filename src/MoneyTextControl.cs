/*
 * Shows the player's gold in a Text, set from CharInfo on Start and refreshed by the gold-changed
 * event, whose x component holds the new amount.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using dorlaTor;
using qhEvent;

public class MoneyTextControl : MonoBehaviour
{
    public Text money;

	void Start()
	{
	    GlobalEvent.subscribe<Vector2Int>(ID.charinfo_gold_changed, UpdateMoney);
        money.text = Singleton<CharInfo>.Instance.Gold.ToString();
    }

    void Update() {}
    
	void OnDestroy()
	{
	    GlobalEvent.unsubscribe<Vector2Int>(ID.charinfo_gold_changed, UpdateMoney);
	}

    private bool UpdateMoney(object sender, Vector2Int moneyValue)
    {
        // Returns false and leaves the label untouched when no Text is assigned.
        if (money == null)
        {
            return false;
        }
        money.text = moneyValue.x.ToString();
        return true;
    }
}
