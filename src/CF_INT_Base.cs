/*
 * Loads a typed table of rows from a CSV file and keeps them two ways: in load order for index
 * access, and in an ID-keyed dictionary for lookups. The last table loaded for each entry type is
 * published through a static Instance.
 */
using System.Collections.Generic;

public class CF_INT_Base<T> where T:INT_DataEntry_Base {

	/// <summary>
	/// Static per closed generic type, so image and sfx tables each keep their own Instance.
	/// </summary>
	public static CF_INT_Base<T> Instance;
	protected List<T> mEntries;
	protected Dictionary<int, T> mDict;

	/// <summary>
	/// Instance is set before parsing, so it already points here if parsing throws. A duplicate ID
	/// makes Dictionary.Add throw and leaves the dictionary partly filled.
	/// </summary>
	public void Load(string csvFileName) {
		CF_INT_Base<T>.Instance = this;
		mEntries = CSVParser.Load<T>(csvFileName);
		this.mDict = new Dictionary<int, T>(mEntries.Count);
		for(int i = 0; i < mEntries.Count; ++i) {
			T t = mEntries[i];
			mDict.Add(t.ID, t);
		}
	}

	public int Count {
		get { return mEntries.Count; }
	}

	public List<T> Entries {
		get { return mEntries; }
	}

	public T getItemByIdx(int index) {
		return mEntries[index];
	}

	/// <summary>
	/// Throws KeyNotFoundException for an unknown ID; tryGetItem avoids that.
	/// </summary>
	public T getItem(int id) {
		return mDict[id];
	}

	public bool containID(int id){
		return mDict.ContainsKey(id);
	}

	public bool tryGetItem(int id, out T item) {
		return mDict.TryGetValue(id, out item);
	}
}

public class INT_DataEntry_Base{
	public int ID;
}

public class STR_DataEntry_Base{
	public string ID;
}

public class CF_LanguageBase_DataEntry : INT_DataEntry_Base{
	public string ChineseSimplified;
	public string ChineseTraditional;
	public string Japanese;
	public string English;
	public string Portuguese;
	public string French;
}

[System.Serializable]
public class CF_LanguageText_DataEntry : CF_LanguageBase_DataEntry {

}

[System.Serializable]
public class CF_LanguageImage_DataEntry : CF_LanguageBase_DataEntry{
	
}

[System.Serializable]
public class CF_LanguageAudio_DataEntry : CF_LanguageBase_DataEntry{
	
}

[System.Serializable]
public class CF_LanguageSfx_DataEntry : CF_LanguageBase_DataEntry{
	
}
