/*
 * Looks up localized strings by integer ID and language across text, image, audio and sfx tables.
 * The text table repeats the table logic and loads from JSON, while the image, audio and sfx
 * tables reuse CF_INT_Base and load from CSV. The text, image and sfx GetLangStr methods read
 * their table's static Instance, so the matching Load must run first or the lookup fails on a null
 * Instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class CF_Language_Text {

	/// <summary>
	/// Overwritten by every Load, so the most recently loaded text table answers GetLangStr.
	/// </summary>
	public static CF_Language_Text Instance;
	protected List<CF_LanguageText_DataEntry> mEntries;
	protected Dictionary<int, CF_LanguageText_DataEntry> mDict;

	/// <summary>
	/// An unknown ID yields string.Empty. A known ID returns the column for lang, and any language
	/// value outside the six listed falls back to English.
	/// </summary>
	public static string GetLangStr(int id_, dorlaTor.LanguageID lang ) {
		CF_LanguageText_DataEntry data_ ;
		if(CF_Language_Text.Instance.tryGetItem(id_, out data_)) {
			switch (lang)
			{
			case dorlaTor.LanguageID.ChineseSimplified:
				return data_.ChineseSimplified;
			case dorlaTor.LanguageID.ChineseTraditional:
				return data_.ChineseTraditional;
			case dorlaTor.LanguageID.Japanese:
				return data_.Japanese;
			case dorlaTor.LanguageID.English:
				return data_.English;
			case dorlaTor.LanguageID.Portuguese:
				return data_.Portuguese;
			case dorlaTor.LanguageID.French:
				return data_.French;
			default:
				return data_.English;
			}
		}

		return string.Empty;
	}

	/// <summary>
	/// Sets Instance before parsing, then indexes rows by ID. A duplicate ID makes Dictionary.Add
	/// throw partway through filling the dictionary.
	/// </summary>
	public void Load(string jsFileName) {
		CF_Language_Text.Instance = this;
		mEntries = JSONParser.MiniJsonLoad(jsFileName);
		this.mDict = new Dictionary<int, CF_LanguageText_DataEntry>(mEntries.Count);
		for(int i = 0; i < mEntries.Count; ++i) {
			CF_LanguageText_DataEntry t = mEntries[i];
			mDict.Add(t.ID, t);
		}
	}
	public int Count {
		get { return mEntries.Count; }
	}

	public List<CF_LanguageText_DataEntry> Entries {
		get { return mEntries; }
	}

	public CF_LanguageText_DataEntry getItemByIdx(int index) {
		return mEntries[index];
	}

	public CF_LanguageText_DataEntry getItem(int id) {
		return mDict[id];
	}

	public bool containID(int id){
		return mDict.ContainsKey(id);
	}

	public bool tryGetItem(int id, out CF_LanguageText_DataEntry item) {
		return mDict.TryGetValue(id, out item);
	}
}

public class CF_Language_Image : CF_INT_Base<CF_LanguageImage_DataEntry>
{
	public static string GetLangStr(int id_, dorlaTor.LanguageID lang)
	{
		CF_LanguageImage_DataEntry data_;
		// Reads the Instance set by the latest Load on a CF_LanguageImage_DataEntry table; unknown
		// IDs return string.Empty below.
		if (CF_INT_Base<CF_LanguageImage_DataEntry>.Instance.tryGetItem(id_, out data_))
		{
			switch (lang)
			{
			case dorlaTor.LanguageID.ChineseSimplified:
				return data_.ChineseSimplified;
			case dorlaTor.LanguageID.ChineseTraditional:
				return data_.ChineseTraditional;
			case dorlaTor.LanguageID.Japanese:
				return data_.Japanese;
			case dorlaTor.LanguageID.English:
				return data_.English;
			case dorlaTor.LanguageID.Portuguese:
				return data_.Portuguese;
			case dorlaTor.LanguageID.French:
				return data_.French;
			default:
				return data_.English;
			}
		}

		return string.Empty;
	}
}

public class CF_Language_Audio : CF_INT_Base<CF_LanguageAudio_DataEntry>
{
	public static string GetLangStr(int id_, dorlaTor.LanguageID lang)
	{
		return string.Empty;
	}
}

public class CF_Language_Sfx : CF_INT_Base<CF_LanguageSfx_DataEntry>
{
	public static string GetLangStr(int id_, dorlaTor.LanguageID lang)
	{
		CF_LanguageSfx_DataEntry data_;
		// Same lookup as the image table, but reads the Instance of the CF_LanguageSfx_DataEntry
		// table.
		if (CF_INT_Base<CF_LanguageSfx_DataEntry>.Instance.tryGetItem(id_, out data_))
		{
			switch (lang)
			{
			case dorlaTor.LanguageID.ChineseSimplified:
				return data_.ChineseSimplified;
			case dorlaTor.LanguageID.ChineseTraditional:
				return data_.ChineseTraditional;
			case dorlaTor.LanguageID.Japanese:
				return data_.Japanese;
			case dorlaTor.LanguageID.English:
				return data_.English;
			case dorlaTor.LanguageID.Portuguese:
				return data_.Portuguese;
			case dorlaTor.LanguageID.French:
				return data_.French;
			default:
				return data_.English;
			}
		}

		return string.Empty;
	}
}
