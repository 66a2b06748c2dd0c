/*
 * Static shortcuts that forward to the AssetMgr singleton; the async variant queues a load and
 * returns its task id, which AssetMgr.CancelLoad accepts.
 */
using UnityEngine;

public class AssetEditorHelper {
	
	public static T LoadAsset<T>(string pathName, string assetName) where T : Object {
		return Singleton<AssetMgr>.Instance.LoadAsset<T>(pathName, assetName);
	}

	public static T LoadAsset<T>(string fullPath) where T : Object {

		return Singleton<AssetMgr>.Instance.LoadAsset<T>(fullPath);
	}

	public static int LoadAssetAsync<T>(string fullPath, AssetLoadedCallBack loadedCb) where T : Object {
		return Singleton<AssetMgr>.Instance.LoadAsset<T>(fullPath, loadedCb);
	}
}
