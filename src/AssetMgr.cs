/*
 * Loads assets out of Unity asset bundles stored under qhConsts.Path.AssetLoadPath, either at once
 * or through a queue worked off frame by frame. A folder path is mapped to a bundle name. That
 * bundle and every dependency listed in the manifest read in Awake are loaded once and cached in
 * mBundlesLoaded, and the asset is then pulled from the bundle. Queued requests move from
 * mWaitingLoadTasks to mLoadingTasks, where a coroutine loads them, and then to mLoadedTasks,
 * where Update calls response on them. Cancelling by id and unloading a scene both act on these
 * three collections.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AssetMgr : Singleton<AssetMgr> {

	public bool AssetbundleMode = false;

	/// <summary>
	/// Null when the main bundle could not be read; dependencies are then skipped and only the
	/// named bundle itself is loaded.
	/// </summary>
	private AssetBundleManifest mManifest = null;

	/// <summary>
	/// Keyed by bundle name; entries are only added here and released in OnDestroy, so a bundle
	/// stays loaded for the life of the manager.
	/// </summary>
	private Dictionary<string, BundleNode> mBundlesLoaded = new Dictionary<string, BundleNode>();

	/// <summary>
	/// Upper bound on the number of tasks in mLoadingTasks at once.
	/// </summary>
	public int SimultaneousLoadingCount = 2;

	private Queue<AssetLoadTask> mWaitingLoadTasks = new Queue<AssetLoadTask>();
	private List<AssetLoadTask> mLoadingTasks = new List<AssetLoadTask> ();
	private List<AssetLoadTask> mLoadedTasks = new List<AssetLoadTask>();

	private void Awake() {
		Debug.Log("<color=green>[unity]: AssetMgr Awake</color>");

		LoadManifest ();

		SceneManager.sceneUnloaded += onSceneUnload;
	}

	private void LoadManifest() {
		// The main bundle carries the same name as the folder it sits in.
		string pathname = qhConsts.Path.AssetLoadPath + qhConsts.Path.AssetDir;
		AssetBundle mainBundle = AssetBundle.LoadFromFile(pathname);
		if (mainBundle != null) {
			mManifest = mainBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
			// The manifest object has already been taken out, so the bundle is unloaded with false
			// to keep that object usable.
			mainBundle.Unload (false);
		}
	}

	private void OnDestroy() {
		// Coroutines are stopped first so that none touches the collections after they are set to
		// null.
		StopAllCoroutines ();
		SceneManager.sceneUnloaded -= onSceneUnload;

		if (mWaitingLoadTasks != null) {
			mWaitingLoadTasks.Clear ();
			mWaitingLoadTasks = null;
		}

		if (mLoadedTasks != null) {
			mLoadedTasks.Clear ();
			mLoadedTasks = null;
		}

		if (mLoadingTasks != null) {
			mLoadingTasks.Clear ();
			mLoadingTasks = null;
		}

		mManifest = null;

		if (mBundlesLoaded != null) {
			foreach (var kv in mBundlesLoaded) {
				kv.Value.Unload (true);
			}

			mBundlesLoaded.Clear ();
			mBundlesLoaded = null;
		}
	}
		
	private string GetAssetbundlePath(string bundleName) {
		return string.Format ("{0}{1}", qhConsts.Path.AssetLoadPath, bundleName);
	}

	private string GetManifestPath(string bundleName) {
		return string.Format ("{0}{1}.manifest", qhConsts.Path.AssetLoadPath, bundleName);
	}

	private BundleNode GetBundle(string bundleName) {
		BundleNode bn;
		if (mBundlesLoaded.TryGetValue (bundleName, out bn)) {
			return bn;
		}
		return null;
	}

	private BundleNode LoadBundle(string bundleName) {
		BundleNode bn = null;

		// A cached node is returned as is, so each bundle is read from disk at most once.
		if (!mBundlesLoaded.TryGetValue (bundleName, out bn)) {
			string path = GetAssetbundlePath (bundleName);

			AssetBundle ab = AssetBundle.LoadFromFile (path);
			Debug.LogFormat ("[unity]: AssetMgr.LoadBundle, {0}", path);

			// The node is created and cached from whatever LoadFromFile returned, including null.
			bn = new BundleNode (ab);

			mBundlesLoaded.Add (bundleName, bn);
			return bn;
		}
		return bn;
	}

	private BundleNode LoadBundleAndDepends(string pathName) {
		string bundleName = PathName2BundleName (pathName);

		if (mManifest != null) {
			// Dependencies are loaded before the bundle itself, and GetFileNameWithoutExtension
			// drops any extension from their names.
			string[] depends = mManifest.GetAllDependencies(bundleName);
			for (int i = 0; i < depends.Length; i++) {
				string dpd = System.IO.Path.GetFileNameWithoutExtension (depends [i]);

				LoadBundle (dpd);
			}
		}

		return LoadBundle(bundleName);
	}

	public T LoadAsset<T>(string fullPath) where T : UnityEngine.Object {
		// For "UI/Hero.prefab" this gives folder "UI" and name "Hero"; the folder selects the
		// bundle.
		string pathName = System.IO.Path.GetDirectoryName (fullPath);
		string assetName = System.IO.Path.GetFileNameWithoutExtension (fullPath);

		return LoadFromBundle<T> (pathName, assetName);
	}

	public T LoadAsset<T>(string pathName, string assetName) where T : UnityEngine.Object {
		return LoadFromBundle<T> (pathName, assetName);
	}

	private string PathName2BundleName(string pathName) {
		string bundleName = ABBuildConfig.Find (pathName);
		if (bundleName != null) {
			// A name from ABBuildConfig keeps its case and only has slashes turned into
			// underscores. Otherwise the folder is also lowercased, so "UI/Main" becomes
			// "ui_main".
			bundleName = bundleName.Replace ("/", "_");
		} else {
			bundleName = pathName.ToLower ().Replace ("/", "_");
		}

		return bundleName;
	}

	private T LoadFromBundle<T>(string pathName, string assetName) where T : UnityEngine.Object {

		BundleNode node = LoadBundleAndDepends (pathName);

		if (node != null && node.Asset != null) {
			// For GameObject the ".prefab" extension is appended, so "Hero" is looked up as
			// "Hero.prefab"; other types use the bare name.
			if (typeof(T).Equals(typeof(GameObject))) {
				assetName += ".prefab";
			}

			// Stamped on each lookup that reaches the bundle, using unscaled time since startup.
			node.LastUsedTime = Time.realtimeSinceStartup;
			return node.Asset.LoadAsset<T> (assetName);
		}

		return null;
	}

	private void Update() {
		// At most one waiting task starts per frame, and only while fewer than
		// SimultaneousLoadingCount are loading; a cancelled task is dequeued and dropped without a
		// callback.
		if (mLoadingTasks.Count < SimultaneousLoadingCount && mWaitingLoadTasks.Count > 0) {
			AssetLoadTask lr = mWaitingLoadTasks.Dequeue ();
			if (!lr.isCancled) {
				mLoadingTasks.Add(lr);
				lr.onBegin ();
				StartCoroutine (do_load_asset_async (lr));
			}
		}

		// Moves at most one finished task per frame; the break also keeps the index valid after
		// RemoveAt.
		for (int i = 0; i < mLoadingTasks.Count; i++) {
			AssetLoadTask lr = mLoadingTasks [i];
			if (lr.isEnd) {
				mLoadingTasks.RemoveAt (i);
				mLoadedTasks.Add (lr);
				break;
			}
		}

		// The list is cleared only after every task in it has had response called.
		if (mLoadedTasks.Count > 0) {
			for (int i = 0; i < mLoadedTasks.Count; i++) {
				AssetLoadTask lr = mLoadedTasks[i];
				lr.response ();
			}

			mLoadedTasks.Clear ();
		}
	}

	private IEnumerator do_load_asset_async(AssetLoadTask lr) {
		// bundle async 
		BundleNode bundle = LoadBundleAndDepends (lr.mBundlePath);
		AssetBundle ab = bundle.Asset;
		if (ab == null) {
			Debug.LogFormat ("[unity]: Failed to load Bundle: {0}", lr.mBundlePath);
			lr.onError ();
			yield break;
		}

		// Waits one frame between the bundle step and the asset request.
		yield return null;

		// asset async
		lr.mAssetLoadRequest = ab.LoadAssetAsync (lr.mAssetName, lr.mAssetType);
		yield return lr.mAssetLoadRequest;

		UnityEngine.Object o = lr.mAssetLoadRequest.asset;
		lr.mAsset = o;
		if (o == null) {
			Debug.LogFormat ("[unity]: Failed to load Asset: {0}", lr.mAssetName);
			lr.onError ();
			yield break;
		}
			
		lr.onComplete ();
	}
	/// <summary>
	/// Returns the task id at once; loading starts on a later Update, and results are delivered
	/// when Update calls response.
	/// </summary>
	public int LoadAsset<T>(string fullPath, AssetLoadedCallBack loadedCb, AssetLoadErrCallBack errCb = null) where T : UnityEngine.Object {
		string pathName = System.IO.Path.GetDirectoryName (fullPath);
		string assetName = System.IO.Path.GetFileNameWithoutExtension (fullPath);

		AssetLoadTask lr = new AssetLoadTask (pathName, assetName, typeof (T), loadedCb, errCb);
		mWaitingLoadTasks.Enqueue (lr);

		return lr.Id;
	}

	public bool CancelLoad(int tid) {
		// TID_NA is rejected with false before any search.
		if (tid == AssetLoadTask.TID_NA) {
			return false;
		}

		// Searches waiting, then loading, then finished tasks and cancels the first with a
		// matching id. A waiting task stays queued and is dropped when Update dequeues it, while
		// loading and finished tasks are only flagged and still get response from Update.
		foreach (var lr in mWaitingLoadTasks) {
			if (lr.Id == tid) {
				lr.Cancel ();
				Debug.LogWarningFormat ("<color=red>LoadTask Cancled, {0}, {1}, {2}</color>", tid, lr.mBundlePath, lr.mAssetName);
				return true;
			}
		}

		foreach (var lr in mLoadingTasks) {
			if (lr.Id == tid) {
				lr.Cancel ();
				Debug.LogWarningFormat ("<color=red>LoadTask Cancled, {0}, {1}, {2}</color>", tid, lr.mBundlePath, lr.mAssetName);
				return true;
			}
		}

		foreach (var lr in mLoadedTasks) {
			if (lr.Id == tid) {
				lr.Cancel ();
				Debug.LogWarningFormat ("<color=red>LoadTask Cancled, {0}, {1}, {2}</color>", tid, lr.mBundlePath, lr.mAssetName);
				return true;
			}
		}

		return false;
	}

	private void onSceneUnload(Scene scn) {
		Debug.LogWarningFormat ("<color=red>AssetMgr.onSceneUnload, [begin] cancel loading task</color>, {0}, {1}, {2}", mLoadingTasks.Count, mWaitingLoadTasks.Count, mLoadedTasks.Count);
		// Loading tasks are cancelled but left in the list, so their coroutines run on and Update
		// still moves them along; waiting and finished tasks are dropped without Cancel and never
		// get response.
		foreach (var item in mLoadingTasks) {
			item.Cancel ();
			Debug.LogWarningFormat ("<color=teal>LoadTask Cancled L</color>, {0}, {1}, {2}", item.Id, item.mBundlePath, item.mAssetName);
		}

		foreach (var item in mWaitingLoadTasks) {
			Debug.LogWarningFormat ("<color=teal>LoadTask Cancled W</color>, {0}, {1}, {2}", item.Id, item.mBundlePath, item.mAssetName);
		}
		mWaitingLoadTasks.Clear ();

		foreach (var item in mLoadedTasks) {
			Debug.LogWarningFormat ("<color=teal>LoadTask Cancled E</color>, {0}, {1}, {2}", item.Id, item.mBundlePath, item.mAssetName);
		}
		mLoadedTasks.Clear ();

		Debug.LogWarningFormat ("<color=red>AssetMgr.onSceneUnload, [end] cancel loading task</color>");
	}

}
