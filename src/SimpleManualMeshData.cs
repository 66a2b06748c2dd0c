using System.Text;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class SerializeConfig
{
    /// <summary>
    /// Static initializers read the persistent data path when the type is first used.
    /// </summary>
    public static string mDataPath = Application.persistentDataPath;
    public static string mSimpleManualMeshPath = Application.persistentDataPath + "/SimpleManualMesh";
    public static string mTexedManualMeshPath = Application.persistentDataPath + "/TexedManualMesh";
    public static string mSimpleManualMeshPathForOrder = Application.persistentDataPath + "/SimpleManualMeshForOrder";
    public static string mTexedManualMeshPathForOrder = Application.persistentDataPath + "/TexedManualMeshForOrder";
    public static List<string> mSimpleFilenames = new List<string>();
    public static List<string> mTexedFilenames = new List<string>();

    public const string mExt = ".txt";

    /// <summary>
    /// Each MeshBase Awake calls this; a name already listed is not added again.
    /// </summary>
    public static void Init()
    {
        Directory.CreateDirectory(mSimpleManualMeshPath);
        Directory.CreateDirectory(mTexedManualMeshPath);
        Directory.CreateDirectory(mSimpleManualMeshPathForOrder);
        Directory.CreateDirectory(mTexedManualMeshPathForOrder);

        // record in list
        string[] fileNames = Directory.GetFiles(SerializeConfig.mSimpleManualMeshPath, "*" + mExt);
        for (int i = 0; i < fileNames.Length; i++)
        {
            string file = Path.GetFileNameWithoutExtension(fileNames[i]);
            RecordSimple(file);
        }

        string[] texedFileNames = Directory.GetFiles(SerializeConfig.mTexedManualMeshPath, "*" + mExt);
        for (int i = 0; i < texedFileNames.Length; i++)
        {
            string file = Path.GetFileNameWithoutExtension(texedFileNames[i]);
            RecordTexed(file);
        }
    }

    /// <summary>
    /// Adds a name only if it is not already listed.
    /// </summary>
    public static void RecordSimple(string filename)
    {
        for (int i = 0; i < mSimpleFilenames.Count; i++)
        {
            if (mSimpleFilenames[i] == filename)
            {
                return;
            }
        }
        mSimpleFilenames.Add(filename);
    }

    public static void RecordTexed(string filename)
    {
        for (int i = 0; i < mTexedFilenames.Count; i++)
        {
            if (mTexedFilenames[i] == filename)
            {
                return;
            }
        }
        mTexedFilenames.Add(filename);
    }

    /// <summary>
    /// Removes only the first match, searching the simple list before the textured one.
    /// </summary>
    public static void Erase(string path, bool bEraseFile)
    {
        if (bEraseFile)
        {
            File.Delete(path);
        }
        for (int i = 0; i < mSimpleFilenames.Count; i++)
        {
            if (mSimpleFilenames[i] == path)
            {
                mSimpleFilenames.RemoveAt(i);
                return;
            }
        }
        for (int i = 0; i < mTexedFilenames.Count; i++)
        {
            if (mTexedFilenames[i] == path)
            {
                mTexedFilenames.RemoveAt(i);
                return;
            }
        }
    }

    public static string MakeSimplePath(string filename, int type = 0)
    {
        string pathToUse = string.Empty;
        // Type 0 is the normal save folder, type 1 the "ForOrder" folder; any other type gives an
        // empty path, so the file open then fails.
        if (type == 0)
        {
            pathToUse = string.Format("{0}/{1}{2}", mSimpleManualMeshPath, filename, mExt);
        }
        else if (type == 1)
        {
            pathToUse = string.Format("{0}/{1}{2}", mSimpleManualMeshPathForOrder, filename, mExt);
        }
        return pathToUse;
    }
    public static string MakeTexedPath(string filename, int type = 0)
    {
        string pathToUse = string.Empty;
        if (type == 0)
        {
            pathToUse = string.Format("{0}/{1}{2}", mTexedManualMeshPath, filename, mExt);
        }
        else if (type == 1)
        {
            pathToUse = string.Format("{0}/{1}{2}", mTexedManualMeshPathForOrder, filename, mExt);
        }
        return pathToUse;
    }
}

/// <summary>
/// Saved form of a shape; JsonUtility writes public fields, so mHeight is stored and mFloorHeight
/// is just an accessor for it.
/// </summary>
[System.Serializable]
public class SimpleManualMeshData
{
    public string mName;
    public int mFloorCnt;
    public float mHeight;
    public int mCyclotomicCnt;
    public float[] mFloorRadius;

    public int modelID = 0; // 模型ID

    public float mFloorHeight
    {
        get { return mHeight; }
        set
        {
            mHeight = value;
        }
    }

    public string mVersion = "1.0";

    public static bool SerializeOut(SimpleManualMeshData d, int type = 0)
    {
        string s = JsonUtility.ToJson(d);
        // The shape name is the file name, so saving under an existing name overwrites that file.
        string sPath = SerializeConfig.MakeSimplePath(d.mName, type);
        try
        {
            using (FileStream stream = new FileStream(sPath, FileMode.Create))
            {
                byte[] bytes = new UTF8Encoding().GetBytes(s);
                stream.Write(bytes, 0, bytes.Length);
            }
            SerializeConfig.RecordSimple(d.mName);
            return true;
        }
        catch (System.Exception e)
        {
            Debug.LogErrorFormat("[unity]: SimpleManualMeshData SerializeOut Error, {0}", e.ToString());
        }
        return false;
    }

    public static SimpleManualMeshData SerializeIn(string filename, int type = 0)
    {
        string sPath = SerializeConfig.MakeSimplePath(filename, type);
        try
        {
            FileStream stream = new FileStream(sPath, FileMode.Open);
            byte[] bytes = new byte[stream.Length];
            // A single Read is assumed to fill the buffer with the whole file.
            stream.Read(bytes, 0, bytes.Length);
            stream.Close();
            string jsondata = new UTF8Encoding().GetString(bytes);
            return JsonUtility.FromJson<SimpleManualMeshData>(jsondata);
        }
        catch (System.Exception e)
        {
            Debug.LogErrorFormat("[unity]: SimpleManualMeshData SerializeIn Error, {0}", e.ToString());
            // A file that fails to read or parse is dropped from the lists, but the file stays on
            // disk.
            SerializeConfig.Erase(filename, false);
        }
        return null;
    }

    public static SimpleManualMeshData SerializeInFromPath(string filePath)
    {
        try
        {
            TextAsset ta = Singleton<AssetMgr>.Instance.LoadAsset<TextAsset>(filePath);
            string js = ta.text;
            return JsonUtility.FromJson<SimpleManualMeshData>(js);
        }
        catch (System.Exception e)
        {
            Debug.LogErrorFormat("[unity]: SimpleManualMeshData SerializeIn Error, {0}", e.ToString());
            SerializeConfig.Erase(filePath, false);
        }
        return null;
    }

}
