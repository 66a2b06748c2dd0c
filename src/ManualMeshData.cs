/*
 * Defines serializable textured-mesh data stored as UTF-8 JSON at paths built by SerializeConfig,
 * along with geometry and sine/cosine helpers for a revolved mesh split into floors and
 * circumferential segments. TexedManualMeshData writes itself with JsonUtility and records its
 * name once the write succeeds. It reads back either from a file or as a TextAsset through
 * AssetMgr. ManualMeshGeometryData copies floor counts and radii from SimpleManualMeshData or from
 * another instance, and SinCosTable precomputes one sine and cosine per segment boundary.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// 带有贴图样式的数据类
/// </summary>
[Serializable]
public class TexedManualMeshData
{
    public String mVersion = "1.0"; // 当其他部分的数据出现二义性的时候使用version
    public String mName;

    public int glazeColorID;      //釉色 id
    public int glazeBuredColorID; //釉上彩 id

    public TextureDrawData mainTexture;
    public Vector2 mainTextureOffset;
    public float mainTextureScale = 1f;
    public TextureDrawData[] narrowTextures;
    public string maintexturePath;
    public int kilnChangeType;

    public TexedManualMeshData()
    {
    }

    /// <summary>
    /// Builds a new narrowTextures array and fills it element by element, so the copy does not
    /// share the source's array. The source's narrowTextures must be non-null.
    /// </summary>
    public TexedManualMeshData(TexedManualMeshData data)
    {
        mVersion = data.mVersion;
        mName = data.mName;
        glazeColorID = data.glazeColorID;
        mainTexture = data.mainTexture;
        mainTextureOffset = data.mainTextureOffset;
        mainTextureScale = data.mainTextureScale;
        narrowTextures = new TextureDrawData[data.narrowTextures.Length];
        maintexturePath = data.maintexturePath;
        kilnChangeType = data.kilnChangeType;
        for (int i = 0; i < data.narrowTextures.Length; i++)
        {
            narrowTextures[i] = data.narrowTextures[i];
        }
    }

    /// <summary>
    /// Writes the object as UTF-8 JSON and records the name only after the write finishes. On any
    /// exception the file is closed and false is returned.
    /// </summary>
    public static bool SerializeOut(TexedManualMeshData d, int type = 0)
    {
        string d_str = JsonUtility.ToJson(d);
        string path = SerializeConfig.MakeTexedPath(d.mName, type);

        try
        {
            // FileMode.Create truncates an existing file. The using block closes the stream before
            // the name is recorded.
            using (FileStream files = new FileStream(path, FileMode.Create))
            {
                byte[] stringbyte = new UTF8Encoding().GetBytes(d_str);
                files.Write(stringbyte, 0, stringbyte.Length);
            }

            SerializeConfig.RecordTexed(d.mName);
            return true;
        }
        catch (Exception e)
        {
            Debug.LogErrorFormat("[unity]: TexedManualMeshData SerializeOut Error, {0}", e.ToString());
            SerializeConfig.Erase(path, false);
        }

        return false;
    }
    /// <summary>
    /// Returns null on any failure; a file that fails to read or parse stays on disk.
    /// </summary>
    public static TexedManualMeshData SerializeIn(string filename, int type = 0)
    {
        string path = SerializeConfig.MakeTexedPath(filename, type);

        try
        {
            // Sizes the buffer to the file length and reads the whole file in one Read call.
            FileStream files = new FileStream(path, FileMode.Open);
            byte[] readByte = new byte[files.Length];
            files.Read(readByte, 0, readByte.Length);
            files.Close();

            string json = new UTF8Encoding().GetString(readByte);
            return JsonUtility.FromJson<TexedManualMeshData>(json);

        }
        catch (Exception e)
        {
            Debug.LogErrorFormat("[unity]: TexedManualMeshData SerializeIn Error, {0}", e.ToString());
            SerializeConfig.Erase(path, false);
        }

        return null;
    }
    public static TexedManualMeshData SerializeInFromPath(string filePath)
    {
        try
        {
            // If LoadAsset returns null, reading .text throws a NullReferenceException, which the
            // catch logs and turns into a null result.
            TextAsset asset = Singleton<AssetMgr>.Instance.LoadAsset<TextAsset>(filePath);
            string json = asset.text;
            return JsonUtility.FromJson<TexedManualMeshData>(json);

        }
        catch (Exception e)
        {
            Debug.LogErrorFormat("[unity]: TexedManualMeshData SerializeIn Error, {0}", e.ToString());
        }

        return null;
    }

}

/// <summary>
/// 牛胚几何数据
/// </summary>
public class ManualMeshGeometryData
{
    public int FloorCnt;
    public float FloorHeight;
    public int CyclotomicCnt;
    public float[] FloorRadius;
    public Vector3[] TopVertexNormal;

    /// <summary>
    /// FloorRadius gets FloorCnt+1 entries, one per floor boundary (4 floors need 5 radii), so the
    /// source's mFloorRadius must be at least that long. TopVertexNormal is allocated with
    /// CyclotomicCnt+1 zero vectors but is not filled here.
    /// </summary>
    public void Assign(SimpleManualMeshData d)
    {
        FloorHeight = d.mFloorHeight;
        FloorCnt = d.mFloorCnt;
        CyclotomicCnt = d.mCyclotomicCnt;
        FloorRadius = new float[FloorCnt + 1];
        for (int i = 0; i < FloorRadius.Length; i++)
        {
            FloorRadius[i] = d.mFloorRadius[i];
        }
        TopVertexNormal = new Vector3[CyclotomicCnt + 1];
    }

    /// <summary>
    /// Unlike Assign, this also copies the normals. The source arrays must hold at least FloorCnt+1
    /// radii and CyclotomicCnt+1 normals.
    /// </summary>
    public void CopyFrom(ManualMeshGeometryData d)
    {
        FloorHeight = d.FloorHeight;
        FloorCnt = d.FloorCnt;
        CyclotomicCnt = d.CyclotomicCnt;
        FloorRadius = new float[FloorCnt + 1];
        for (int i = 0; i < FloorRadius.Length; i++)
        {
            FloorRadius[i] = d.FloorRadius[i];
        }
        TopVertexNormal = new Vector3[CyclotomicCnt + 1];
        for (int i = 0; i < TopVertexNormal.Length; i++)
        {
            TopVertexNormal[i] = d.TopVertexNormal[i];
        }
    }

    /// <summary>
    /// Divides the total height by the floor count, for example 12 / 4 = 3. A FloorCnt of 0 gives
    /// Infinity, or NaN when the height is also 0.
    /// </summary>
    public float UnitFloorHeight
    {
        get { return FloorHeight / FloorCnt; }
    }
}

/// <summary>
/// 圆周分割的正弦余弦表
/// </summary>
public class SinCosTable
{
    public float[] sin;
    public float[] cos;

    /// <summary>
    /// Allocates cyclotomicCnt+1 entries so that the last one sits at angle 2π and closes the
    /// circle. With a count of 4 the angles are 0, π/2, π, 3π/2 and 2π. A count of 0 makes the
    /// single angle 0/0, which is NaN.
    /// </summary>
    public void Calculate(int cyclotomicCnt)
    {
        sin = new float[cyclotomicCnt + 1];
        cos = new float[cyclotomicCnt + 1];
        for (int i = 0; i < cyclotomicCnt + 1; i++)
        {
            float angle = (float)i / cyclotomicCnt * Mathf.PI * 2;
            sin[i] = Mathf.Sin(angle);
            cos[i] = Mathf.Cos(angle);
        }
    }
}
