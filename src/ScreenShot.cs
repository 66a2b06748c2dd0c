/*
 * Captures a finished model and hands it to the sell scene. Start makes sure both shot folders
 * exist and hides the capture camera. TakeAShot runs a coroutine that records the model as sold
 * with order entries of -1 and waits for the frame to finish rendering. It then saves a full
 * screenshot and the camera's render texture as PNGs named after the model. Finally it loads Sell2
 * with the flag that makes that scene's back button return to MakeProcess.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using qhConsts;
using qhUtil;

public class ScreenShot : MonoBehaviour
{
	public static string savedModelPath;

	public GameObject screenShotCamera;

	// Use this for initialization
	void Start()
	{
		if (!Directory.Exists(qhConsts.Path.ModelShotPath))
		{
			Directory.CreateDirectory(qhConsts.Path.ModelShotPath);
		}

		if (!Directory.Exists(qhConsts.Path.ScreenShotPath))
		{
			Directory.CreateDirectory(qhConsts.Path.ScreenShotPath);
		}

		savedModelPath = qhConsts.Path.ModelShotPath;

		screenShotCamera.SetActive(false);
	}

	public void TakeAShot(ColorMakeUtil colorMaker)
	{
		StartCoroutine(CaptureIt(colorMaker));
	}

	/// <summary>
	/// 托帽截图瓶子部分
	/// </summary>
	/// <param name="colorMaker"></param>
	/// <returns></returns>
	IEnumerator CaptureIt(ColorMakeUtil colorMaker)
	{
		// The camera is enabled only for the capture and disabled again before the scene changes.
		screenShotCamera.SetActive(true);

		//Give the texture we just took a unique filename, for gallery purposes (date and time)
		string modelName = colorMaker.meshMaker.Name;
		string picSavePath = "/ScreenShot/" + modelName + ".png";
		//记录已售出
		Singleton<CharInfo>.Instance.MarkModelSold(modelName);
		Singleton<CharInfo>.Instance.AddOrderModel(modelName);
		Singleton<CharInfo>.Instance.AddOrderColorID(-1);
		Singleton<CharInfo>.Instance.AddOrderShapeID(-1);
		Singleton<CharInfo>.Instance.AddOrderStars(-1);

		Singleton<CharInfo>.Instance.LastDisplayModelIdx = 0;

		// Waiting for the end of the frame lets rendering finish, so both captures hold the
		// current image.
		yield return new WaitForEndOfFrame();
		//在特定路径下截图保存
		ScreenCapture.CaptureScreenshot(picSavePath);
		//再保存为模型
		SaveRenderTextureToPNG(screenShotCamera.GetComponent<Camera>().targetTexture, savedModelPath, modelName);

		GameObject.Find("decal").SetActive(false);
		screenShotCamera.SetActive(false);
		DisplaySellModel.enteredFromMakeProcess = true;
		Misc.LoadScene("Sell2");
	}

	public static bool SaveRenderTextureToPNG(RenderTexture rt, string contents, string pngName)
	{
		// Makes the render texture active so ReadPixels can copy it into a CPU texture. It then
		// writes the PNG bytes to contents/pngName.png, replacing any existing file, and restores
		// the previously active texture.
		RenderTexture prev = RenderTexture.active;
		RenderTexture.active = rt;
		Texture2D png = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false);
		//RenderTexture.active是当前激活的RenderTexture,然后用ReadPixels方法将其他的图像写到png中。   
		png.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
		byte[] bytes = png.EncodeToPNG();
		if (!Directory.Exists(contents))
			Directory.CreateDirectory(contents);
		FileStream file = File.Open(contents + "/" + pngName + ".png", FileMode.Create);
		BinaryWriter writer = new BinaryWriter(file);
		writer.Write(bytes);
		file.Close();
		Object.DestroyImmediate(png);
		png = null;
		RenderTexture.active = prev;
		return true;
	}
}
