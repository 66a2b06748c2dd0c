/*
 * Image components that follow the current language. One sets its own Image sprite, loaded at once
 * or asynchronously. The two ChooseChild variants activate the child whose index equals the
 * language's enum value, and the first of them also loads the sprite into that child and clears
 * the others.
 */
using UnityEngine;
using UnityEngine.UI;

namespace dorlaTor
{
    [AddComponentMenu("UI/MultiLangImage")]
    [RequireComponent(typeof(Image))]
    public class MultiLangImage : MultiLangBase<int>
    {
        public bool SyncLoad = false;

        public override void OnLangChange(LanguageID l)
        {
            Image img = GetComponent<Image>();

            if (SyncLoad)
            {
                img.sprite = LangManager.GetImageItem(LangItemId);
            }
            else
            {
                // With async loading the sprite stays as it was until the callback arrives.
                LangManager.GetImageItemAsync(LangItemId, obj =>
                {
                    img.sprite = obj as Sprite;
                });
            }
        }
    }

    [AddComponentMenu("UI/MultiLangImage_ChooseChild")]
    public class MultiLangImage_C1 : MultiLangBase<int>
    {
        /// <summary>
        /// Children are matched to languages by order; a language value at or beyond the child
        /// count leaves every child inactive.
        /// </summary>
        public override void OnLangChange(LanguageID l)
        {
            int index = (int)l;
            for (int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);
                child.gameObject.SetActive(i == index);

                var c_img = child.GetComponent<Image>();
                if (i == index)
                {
                    c_img.sprite = LangManager.GetImageItem(LangItemId);
                }
                else
                {
                    c_img.sprite = null;
                }
            }
        }
    }

    [AddComponentMenu("UI/MultiLangImage_ChooseChild_WithPresetImage")]
    public class MultiLangImage_C2 : MultiLangBase<int>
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
