/// <summary>
/// Callback signatures for asset loading: one reports a failed load, one delivers the loaded
/// object.
/// </summary>
public delegate void AssetLoadErrCallBack(int id, string bundlePath, string assetName);

public delegate void AssetLoadedCallBack(UnityEngine.Object obj);
