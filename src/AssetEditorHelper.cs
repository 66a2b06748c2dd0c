using UnityEngine;

/// <summary>
/// Static shortcuts that forward to the AssetMgr singleton.
/// </summary>
public class AssetEditorHelper {
	
	public static T LoadAsset<T>(string pathName, string assetName) where T : Object {
		T o = null;

		o = Singleton<AssetMgr>.Instance.LoadAsset<T>(pathName, assetName);

		return o;
	}

	public static T LoadAsset<T>(string fullPath) where T : Object {

		T o = null;

		o = Singleton<AssetMgr>.Instance.LoadAsset<T>(fullPath);

		return o;
	}

	/// <summary>
	/// Uses no error callback, so a failed load reaches only the task's own onError handling.
	/// </summary>
	public static int LoadAssetAsync<T>(string fullPath, AssetLoadedCallBack loadedCb) where T : Object {
		int requestId = Singleton<AssetMgr>.Instance.LoadAsset<T>(fullPath, loadedCb);

		return requestId;
	}
}
