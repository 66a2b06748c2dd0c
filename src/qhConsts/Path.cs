/*
 * Path constants for the asset bundle, config and mesh folders, plus download cache, screenshot
 * and thumbnail folders under the persistent data path; the composed folder paths end with a slash
 * so names can be appended directly.
 */
using UnityEngine;

namespace qhConsts {
	public class Path {
		public const string AssetDir = "AB_Android";
		public const string Config = "Assets/Config/csv";
		public const string SimpleMesh = "Assets/Orders/SimpleManualMesh/";
		public const string TexedMesh = "Assets/Orders/TexedManualMesh/";

		// 缓存区
		public static string AssetCachesDir {
			// Recomputed on each read, and the image paths below build on it.
			get {
				return Application.persistentDataPath + "/Download/";
			}
		}
		public static string OrderImagePathName {
			get { return AssetCachesDir + "Image/Order/"; }
		}
		public static string WorkshopImagePathName {
			get { return AssetCachesDir + "Image/"; }
		}
		public static string WorkshopImageDetailPathName {
			get { return AssetCachesDir + "ImageDetail/"; }
		}

		/// <summary>
		/// These static fields are computed once, when the class is first used.
		/// </summary>
		public static string AssetBuildPath = Application.dataPath + "/../AB/"+ AssetDir +"/";
		public static string AssetLoadPath = Application.streamingAssetsPath + "/"+AssetDir+"/";
		public static string ScreenShotPath = Application.persistentDataPath + "/ScreenShot/";
		public static string ModelShotPath = Application.persistentDataPath + "/thumbnails/";
	}

}
