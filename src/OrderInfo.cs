/*
 * Supplies the order the player works on. During the tutorial each of the first three steps gets a
 * fixed order. Afterwards it returns the saved order, or a random one that is then saved to
 * CharInfo. Each title is read in the current language from the text id mapped to the order's name
 * key.
 */
using System;
using UnityEngine;
using dorlaTor;
using System.Collections.Generic;

public class OrderInfo : Singleton<OrderInfo>
{
    /// <summary>
    /// Maps the name keys r1 to r11 to text ids; for a key missing here the lookup leaves the id at
    /// 0.
    /// </summary>
    private Dictionary<string, int> dictOrder = new Dictionary<string, int>();

    private void Awake()
    {
        dictOrder.Add("r1", 184);
        dictOrder.Add("r2", 185);
        dictOrder.Add("r3", 186);
        dictOrder.Add("r4", 187);
        dictOrder.Add("r5", 188);
        dictOrder.Add("r6", 189);
        dictOrder.Add("r7", 190);
        dictOrder.Add("r8", 191);
        dictOrder.Add("r9", 192);
        dictOrder.Add("r10", 193);
        dictOrder.Add("r11", 194);
    }

    /// <summary>
    /// Returns null for tutorial steps other than 0, 1 and 2. A saved order with a non-empty
    /// namePath is reused with its title looked up again, so a language change shows up in its
    /// title.
    /// </summary>
    public Order GetRandomOrder()
    {
        if (!Singleton<CharInfo>.Instance.IsTutorialEnd())
        {
            switch (Singleton<CharInfo>.Instance.GetCurrentTutorial())
            {
                case 0:
                    return GetTutorialOne();
                case 1:
                    return GetTutorialTwo();
                case 2:
                    return GetTutorialThree();
                default:
                    break;
            }
        }
        else
        {
            Order savedOrder = Singleton<CharInfo>.Instance.SavedOrder;
            if (savedOrder.namePath != string.Empty)
            {
                int nameID = 0;
                dictOrder.TryGetValue(savedOrder.namePath, out nameID);
                savedOrder.nameTitle = LangManager.GetTextItem(nameID);
                return savedOrder;
            }
            // Random.Range with int arguments excludes the maximum, so this picks r1 to r11, each
            // of them a key in dictOrder.
            string nameNode = "r" + UnityEngine.Random.Range(1, 12).ToString();
            int savedNameId = 0;
            dictOrder.TryGetValue(nameNode, out savedNameId);
            savedOrder = new Order(nameNode, LangManager.GetTextItem(savedNameId));
            Singleton<CharInfo>.Instance.ChangeSavedOrder(savedOrder);
            Debug.Log(JsonUtility.ToJson(savedOrder));
            return savedOrder;
        }
        return null;
    }

    private Order GetTutorialOne()
    {
        return new Order("t2", LangManager.GetTextItem(184), false);
    }

    private Order GetTutorialTwo()
    {
        return new Order("t1", LangManager.GetTextItem(189)) { colorId = 54 };
    }

    private Order GetTutorialThree()
    {
        return new Order("t3", LangManager.GetTextItem(186)) { colorId = 54 };
    }
}
