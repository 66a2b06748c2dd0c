/*
 * Plays a language-specific effect by instantiating its prefab as the only child of this object.
 * Play rebuilds it and Stop destroys all children, and enabling plays it only when PlayOnAwake is
 * set.
 */
using UnityEngine;

namespace dorlaTor
{
    [AddComponentMenu("UI/MultiLangSfx")]
    public class MultiLangSfx : MultiLangBase<int>
    {
        public bool PlayOnAwake = false;

        void OnEnable()
        {
            if (PlayOnAwake)
            {
                OnLangChange(LangSetting.Current);
            }
        }

        public override void OnLangChange(LanguageID l)
        {
            // Any earlier effect, and any other child, is destroyed first.
            Clear();

            GameObject sfx = LangManager.GetSfxItem(LangItemId);
            if (sfx != null)
            {
                sfx.transform.SetParent(transform, false);
            }
        }
        private void Clear()
        {
            qhUtil.Misc.DestroyAllChildren(transform);
        }

        public void Play()
        {
            OnLangChange(LangSetting.Current);
        }
        public void Stop()
        {
            Clear();
        }
    }
}
