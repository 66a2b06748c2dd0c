/*
 * Text components that follow the current language. MultiLangText fills its own Text from the text
 * table, optionally wrapped with LangUtil.AutoLineFeed at a per-language width, and picks a
 * per-language font. The ChooseChild variants only activate the child whose index equals the
 * language's enum value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace dorlaTor
{
    [AddComponentMenu("UI/MultiLangText")]
    [RequireComponent(typeof(Text))]
    public class MultiLangText : MultiLangBase<int>
    {
        public int[] WordWrap;
        public Font DefaultFont;
        public Font[] TextFont;

        public override void OnLangChange(LanguageID l)
        {
            int lang = (int)l;
            string text = LangManager.GetTextItem(LangItemId);

            Text t = GetComponent<Text>();
            // WordWrap is indexed by language; a missing entry or a width of 0 or less leaves the
            // text unwrapped.
            if (WordWrap != null && WordWrap.Length > lang)
            {
                int wordWrap = WordWrap[lang];
                if (wordWrap > 0)
                {
                    t.text = LangUtil.AutoLineFeed(text, wordWrap);
                }
                else
                {
                    t.text = text;
                }
            }
            else
            {
                t.text = text;
            }

            // Fonts change only when TextFont has entries. A missing or null entry for this
            // language falls back to DefaultFont, and SetTextFont logs an error if that is null
            // too.
            if (TextFont != null && TextFont.Length > 0)
            {
                if (TextFont.Length > lang && TextFont[lang] != null)
                {
                    LangUtil.SetTextFont(t, TextFont[lang]);
                }
                else
                {
                    LangUtil.SetTextFont(t, DefaultFont);
                }
            }
        }
        /// <summary>
        /// Shows text that isn't from the table and clears the cached id and language, so the next
        /// setLang or setId is not skipped as unchanged.
        /// </summary>
        public void setText(string text)
        {
            GetComponent<Text>().text = text;
            Reset();
        }
        /// <summary>
        /// Applies one width to every language, so WordWrap must not be null here. The cached
        /// values are cleared so the next setLang or setId applies it.
        /// </summary>
        public void setWordWrap(int wordWrapSize)
        {
            for (int i = 0; i < WordWrap.Length; i++)
            {
                WordWrap[i] = wordWrapSize;
            }
            Reset();
        }
    }

    [AddComponentMenu("UI/MultiLangText_ChooseChild")]
    public class MultiLangText_C1 : MultiLangBase<int>
    {
        public int[] WordWrap;

        /// <summary>
        /// Applies the same wrapping rules as MultiLangText, but into the given Text.
        /// </summary>
        void SetChildrenText(Text t, LanguageID l)
        {
            int lang = (int)l;
            string text = LangManager.GetTextItem(LangItemId);

            if (WordWrap != null && WordWrap.Length > lang)
            {
                int wordWrap = WordWrap[lang];
                if (wordWrap > 0)
                {
                    t.text = LangUtil.AutoLineFeed(text, wordWrap);
                }
                else
                {
                    t.text = text;
                }
            }
            else
            {
                t.text = text;
            }
        }
        /// <summary>
        /// Fills each child with the text for the language equal to its index, so child i must hold
        /// a Text.
        /// </summary>
        void OnSetAllText()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                Text child_t = transform.GetChild(i).GetComponent<Text>();
                SetChildrenText(child_t, (LanguageID)i);
            }
        }

        /// <summary>
        /// Only switches which child is visible; it doesn't fill their text.
        /// </summary>
        public override void OnLangChange(LanguageID l)
        {
            int index = (int)l;
            for (int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);
                child.gameObject.SetActive(i == index);
            }
        }
    }

    [AddComponentMenu("UI/MultiLangText_ChooseChild_WithPresetTexte")]
    public class MultiLangText_C2 : MultiLangBase<int>
    {
        public override void OnLangChange(LanguageID l)
        {
            int index = (int)l;
            for (int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);
                child.gameObject.SetActive(i == index);
            }
        }
    }
}
