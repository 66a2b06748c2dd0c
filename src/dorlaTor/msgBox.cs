/*
 * Shows a modal message box with one button per ButtonArg, up to the size of btnList. Show loads
 * the prefab from Resources, places it under "Canvas" and calls setUp right away. setUp fills in
 * the title and text, then activates, labels and positions one button per argument, and adds that
 * argument's action. Start runs later and adds Close to every button, so a click runs the caller's
 * action first and then closes the box. The ButtonArg factories pair localized labels with
 * optional actions.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace dorlaTor
{
    public class msgBox : MonoBehaviour
    {
        public class ButtonArg {
            public string text;
            public UnityAction action;
            public ButtonArg(string text_, UnityAction action_) {
                text = text_;
                action = action_;
            }
            /// <summary>
            /// OK and Yes use the same text item and differ only in name.
            /// </summary>
            public static ButtonArg OK(UnityAction action_ = null) {
                return new ButtonArg(LangManager.GetTextItem(112), action_);
            }
            /// <summary>
            /// Cancel and ISee carry no action, so their buttons only close the box.
            /// </summary>
            public static ButtonArg Cancel() {
                return new ButtonArg(LangManager.GetTextItem(153), null);
            }
            public static ButtonArg Yes(UnityAction action_ = null) {
                return new ButtonArg(LangManager.GetTextItem(112), action_);
            }
            public static ButtonArg No(UnityAction action_ = null) {
                return new ButtonArg(LangManager.GetTextItem(180), action_);
            }
            public static ButtonArg ISee() {
                return new ButtonArg(LangManager.GetTextItem(182), null);
            }
            public static ButtonArg Ack(UnityAction action_ = null) {
                return new ButtonArg(LangManager.GetTextItem(183), action_);
            }
        }

        public CanvasGroup canvasGrop;
        public Text txtTitle;
        public Text txtContent;
        public Button[] btnList;
        public Text[] btnTextList;
        /// <summary>
        /// The row is chosen by button count minus one, and each component is the x anchor of one
        /// button. With two buttons, button 0 sits at btnPosition[1].x and button 1 at
        /// btnPosition[1].y. A Vector3 holds positions for at most three buttons.
        /// </summary>
        public Vector3[] btnPosition;
        
        void Start()
        {
            for (int i=0; i<btnList.Length; ++i) {
                btnList[i].onClick.AddListener(Close);
            }

        }
        void setUp(string title, string content, params ButtonArg[] buttons) {
            txtTitle.text = title;
            txtContent.text = content;
            // With zero buttons the index is -1, but no button becomes active, so the index is
            // never used.
            int index = buttons.Length - 1;
            for (int i = 0; i < btnList.Length; ++i)
            {
                // Buttons beyond those passed in are hidden, and arguments beyond btnList.Length
                // are ignored.
                bool active = i < buttons.Length;
                btnList[i].gameObject.SetActive(active);
                if (active) {
                    UnityAction action = buttons[i].action;
                    if (action != null) {
                        btnList[i].onClick.AddListener(action);
                    }
                    btnTextList[i].text = buttons[i].text;
                    RectTransform tran = btnList[i].GetComponent<RectTransform>();
                    // Setting the minimum and maximum x anchor to the same value pins the button
                    // at that fraction of its parent's width, while the y anchors stay as they
                    // were.
                    tran.anchorMin = new Vector2(btnPosition[index][i], tran.anchorMin.y);
                    tran.anchorMax = new Vector2(btnPosition[index][i], tran.anchorMax.y);
                }
            }
        }
        void Close() {
            for (int i=0; i<btnList.Length; ++i) {
                // Disabling every button first keeps a second click during the 0.5 s fade from
                // running an action again.
                EnableButton(i, false);
            }
            // Only this box's own fade is finished; other boxes' fades and other tweens run on.
            DOTween.Complete(canvasGrop);
            canvasGrop.alpha = 1;
            // SetTarget ties this tween to canvasGrop, so DOTween.Complete(canvasGrop) in a later
            // Close can find it.
            DOTween.To(() => canvasGrop.alpha, x => canvasGrop.alpha = x, 0, 0.5f).SetTarget(canvasGrop).OnComplete(() =>
            {
                GameObject.Destroy(gameObject);
            });
        }
        /// <summary>
        /// The index goes straight into btnList, so a value outside its range throws.
        /// </summary>
        public void EnableButton(int i, bool b) {
            btnList[i].interactable = b;
        }

        public static msgBox Show(string title, string content, params ButtonArg[] buttons) {
            GameObject canvas = GameObject.Find("Canvas");
            if (canvas != null) {
                // Unlike the other popups, this one loads its prefab through Resources rather than
                // through AssetMgr.
                GameObject prefab = Resources.Load<GameObject>("prefab/msgBox");
                GameObject go = Instantiate(prefab, canvas.transform);
                msgBox mb = go.GetComponent<msgBox>();
                mb.setUp(title, content, buttons);
                return mb;
            }
            return null;
        }
    }
}
