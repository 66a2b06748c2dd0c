/*
 * Handles runtime language switching. LangSetting holds the current language, loaded lazily from
 * CharInfo and written back on change. LangManager looks up text, image, audio and effect entries
 * for that language and broadcasts switches, and MultiLangBase components subscribe to the
 * broadcast to refresh themselves. LangUtil adds line wrapping for full-width text and the font
 * swapping used by the text components.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;

namespace dorlaTor
{
    /// <summary>
    /// Base for components that redraw themselves for the current language. Subclasses implement
    /// OnLangChange, and the base skips redraws when neither the language nor the item id has
    /// changed.
    /// </summary>
    public abstract class MultiLangBase<T> : MonoBehaviour
    {
        public T LangItemId;
        /// <summary>
        /// Max serves as "not applied yet", so the first setLang with any real language reaches
        /// OnLangChange.
        /// </summary>
        protected LanguageID LangValue = LanguageID.Max;

        public abstract void OnLangChange(LanguageID l);

        /// <summary>
        /// Inactive components ignore the broadcast and keep their old LangValue. OnEnable calls
        /// this again with the current language, so they catch up when shown.
        /// </summary>
        public virtual void setLang(LanguageID l)
        {
            if (!this.isActiveAndEnabled)
            {
                return;
            }
            if (sameLangValue(l))
            {
                return;
            }
            OnLangChange(l);
        }

        /// <summary>
        /// A new id redraws even if the language is unchanged. sameLangValue is called only to
        /// store the current language, and its result is ignored.
        /// </summary>
        public virtual void setId(T id_)
        {
            if (sameLangItemId(id_))
            {
                return;
            }
            sameLangValue(LangSetting.Current);
            OnLangChange(LangValue);
        }

        /// <summary>
        /// Compares and, when different, stores the new value in one step, returning true only for
        /// a repeat; sameLangValue does the same for the language.
        /// </summary>
        protected bool sameLangItemId(T id_)
        {
            if (LangItemId.Equals(id_))
            {
                return true;
            }
            LangItemId = id_;
            return false;
        }

        protected bool sameLangValue(LanguageID l)
        {
            if (l == LangValue)
            {
                return true;
            }
            LangValue = l;
            return false;
        }

        /// <summary>
        /// Clearing both cached values makes the next setLang or setId apply, since neither will
        /// match.
        /// </summary>
        protected void Reset()
        {
            LangItemId = default(T);
            LangValue = LanguageID.Max;
        }

        protected void Awake()
        {
            LangManager.onLangChange += setLang;
        }
        protected void OnDestroy()
        {
            LangManager.onLangChange -= setLang;
        }
        protected void OnEnable()
        {
            setLang(LangSetting.Current);
        }
    }

    public class LangManager
    {
        public static event System.Action<LanguageID> onLangChange;

        /// <summary>
        /// Returns false and does nothing when l is already current, unless force is set. Otherwise
        /// the setting is stored first, so handlers reading LangSetting.Current see the new
        /// language; then the plugin is told and subscribers are notified.
        /// </summary>
        public static bool SwitchLang(LanguageID l, bool force = false)
        {
            if (LangSetting.Current != l || force)
            {
                LangSetting.Current = l;
                PluginInterface.SendMessageToPlugin(unity_event.UNITY_LANGUAGE, l.ToString(), string.Empty);
                if (onLangChange != null)
                {
					onLangChange(l);
                }
                return true;
            }
            return false;
        }

        public static string GetTextItem(int id_)
        {
            return CF_Language_Text.GetLangStr(id_, LangSetting.Current);
        }
        public static Sprite GetImageItem(int id_)
        {
            string item = CF_Language_Image.GetLangStr(id_, LangSetting.Current);
            if (!string.IsNullOrEmpty(item))
            {
                return AssetEditorHelper.LoadAsset<Sprite>(item);
            }
            return null;
        }
        /// <summary>
        /// Returns the load task id, or AssetLoadTask.TID_NA with no load started when the language
        /// has no image path for this id.
        /// </summary>
        public static int GetImageItemAsync(int id_, AssetLoadedCallBack loadedCb)
        {
            string item = CF_Language_Image.GetLangStr(id_, LangSetting.Current);
            if (!string.IsNullOrEmpty(item))
            {
                return AssetEditorHelper.LoadAssetAsync<Sprite>(item, loadedCb);
            }
            return AssetLoadTask.TID_NA;
        }
        public static AudioClip GetAudioItem(int id_)
        {
            string item = CF_Language_Audio.GetLangStr(id_, LangSetting.Current);
            if (!string.IsNullOrEmpty(item))
            {
                return AssetEditorHelper.LoadAsset<AudioClip>(item);
            }
            return null;
        }
        /// <summary>
        /// Instantiates a new copy of the prefab on each call, which the caller must parent or
        /// destroy. Returns null when no path is configured.
        /// </summary>
        public static GameObject GetSfxItem(int id_)
        {
            string item = CF_Language_Sfx.GetLangStr(id_, LangSetting.Current);
            if (!string.IsNullOrEmpty(item))
            {
                GameObject prefab = AssetEditorHelper.LoadAsset<GameObject>(item);
                return GameObject.Instantiate(prefab);
            }
            return null;
        }
    }

    public class LangSetting
    {
        private static LanguageID msLangID = LanguageID.Max;
        private const LanguageID DefaultID = LanguageID.English;
        public const string CurrentLanguageID = "CurrentLanguageID";
        /// <summary>
        /// The getter loads from CharInfo only while the cached value is Max, and the setter writes
        /// every change to CharInfo.
        /// </summary>
        public static LanguageID Current
        {
            get
            {
                if (msLangID == LanguageID.Max)
                {
                    msLangID = Singleton<CharInfo>.Instance.LangID;
                }
                return msLangID;
            }
            set
            {
                msLangID = value;
                Debug.LogFormat("<color=orange>[unity]: change language to : {0}</color>", msLangID);
                Singleton<CharInfo>.Instance.LangID = msLangID;
            }
        }
    }

    public class LangUtil
    {
        /// <summary>
        /// Punctuation that the wrapper keeps off the start of a line.
        /// </summary>
        static List<char> nonconvertibleWord;
        static LangUtil()
        {
            var _nonconvertibleWord = new List<char>();
            _nonconvertibleWord.Add('，');
            _nonconvertibleWord.Add('。');
            _nonconvertibleWord.Add('“');
            _nonconvertibleWord.Add('”');
            _nonconvertibleWord.Add('…');
            _nonconvertibleWord.Add('！');
            _nonconvertibleWord.Add('？');
            _nonconvertibleWord.Add('、');
            nonconvertibleWord = _nonconvertibleWord;
        }
        /// <summary>
        /// Counts width with chars above 255 as 1 and others as 0.5, after prefixing two full-width
        /// spaces as an indent. A newline goes after the char that pushes the count above
        /// lineLength minus 1. If the next char is listed punctuation, the break moves back so the
        /// punctuation leaves with the char before it. With lineLength 3, "中。文" becomes the two
        /// spaces, a newline, then "中。文": 中 brings the count to 3, but 。 follows it.
        /// </summary>
        public static string AutoLineFeed(string word, int lineLength)
        {
            word = "　　" + word;
            int i = 0;
            float currentwordCount = 0;
            for (; i < word.Length; i++)
            {
                if (word[i] > 255)
                {
                    currentwordCount++;
                }
                else
                {
                    currentwordCount += 0.5F;
                }
                if (currentwordCount > lineLength - 1)
                {
                    if (i + 1 < word.Length)
                    {
                        while (nonconvertibleWord.IndexOf(word[i + 1]) >= 0)
                        {
                            currentwordCount--;
                            i--;
                            if (nonconvertibleWord.IndexOf(word[i + 1]) < 0)
                            {
                                break;
                            }
                        }
                    }
                    word = word.Insert(i + 1, "\n");
                    currentwordCount = 0;
                    // Steps onto the inserted newline so it is not counted; the loop increment
                    // then moves to the next real char.
                    i += 1;
                }
            }
            // A break placed after the final char leaves a trailing newline, which is removed.
            if (word[word.Length - 1] == '\n')
            {
                word = word.Remove(word.Length - 1);
            }
            return word;
        }

        /// <summary>
        /// A null font is still assigned and logged as an error. Otherwise the font is assigned
        /// only when the name differs, so distinct fonts with the same name count as equal.
        /// </summary>
        public static void SetTextFont(Text t, Font f)
        {
            if (f == null)
            {
                t.font = f;
                Debug.LogErrorFormat("SetTextFont with null, Name:{0}, Text:{1}", t.name, t.text);
            }
            else if (t.font == null || t.font.name != f.name)
            {
                t.font = f;
            }
        }
    }

}
