/*
 * SpriteRenderer counterparts of the image components. The first sets its own sprite, loaded at
 * once or through the async loader. The ChooseChild variants activate only the child whose index
 * equals the language's enum value, and the first of them also loads the sprite into that child
 * and nulls the others.
 */
using UnityEngine;
using UnityEngine.UI;

namespace dorlaTor
{
    [AddComponentMenu("UI/MultiLangSpriteRenderer")]
    [RequireComponent(typeof(SpriteRenderer))]
    public class MultiLangSpriteRenderer : MultiLangBase<int>
    {
        public bool SyncLoad = false;

        public override void OnLangChange(LanguageID l)
        {
            SpriteRenderer sprRenderer = GetComponent<SpriteRenderer>();

            if (SyncLoad)
            {
                sprRenderer.sprite = LangManager.GetImageItem(LangItemId);
            }
            else
            {
                // The lambda captures the renderer, so the sprite is set on it when loading
                // completes, and the old sprite stays until then.
                LangManager.GetImageItemAsync(LangItemId, obj =>
                {
                    sprRenderer.sprite = obj as Sprite;
                });
            }
        }
    }

    [AddComponentMenu("UI/MultiLangSpriteRenderer_ChooseChild")]
    public class MultiLangSpriteRenderer_C1 : MultiLangBase<int>
    {
        public override void OnLangChange(LanguageID l)
        {
            int index = (int)l;
            for (int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);
                child.gameObject.SetActive(i == index);

                // Every child needs a SpriteRenderer, since each one's sprite is assigned on every
                // change.
                var c_sprRenderer = child.GetComponent<SpriteRenderer>();
                if (i == index)
                {
                    c_sprRenderer.sprite = LangManager.GetImageItem(LangItemId);
                }
                else
                {
                    c_sprRenderer.sprite = null;
                }
            }
        }
    }

    [AddComponentMenu("UI/MultiLangSpriteRenderer_ChooseChild_WithPresetImage")]
    public class MultiLangSpriteRenderer_C2 : MultiLangBase<int>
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
