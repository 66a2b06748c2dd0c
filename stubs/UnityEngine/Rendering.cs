// Stand-in for Unity's rendering types. Nothing is drawn: cameras only map between world, screen and
// viewport; textures keep pixels (LoadImage through StbImageSharp, EncodeToPNG through
// StbImageWriteSharp); render-texture read-backs and screen captures give blank pixels of the right size
// (a screen capture is written below the persistent data path, as on a phone).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's rendering types without drawing anything. Camera keeps a static list of
    /// live instances and only maps points between world, camera-local, viewport and screen space.
    /// Material and Renderer keep their properties in dictionaries and arrays, and clone a shared
    /// material or mesh on the first instance access. Texture2D holds a flat row-major Color array
    /// whose row 0 is the bottom row, so loading and encoding flip rows against the top-down byte
    /// order StbImage reads and writes.
    /// </summary>
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> sAll = new List<Camera>();
        public Camera() { sAll.Add(this); }
        internal override void OnDestroyInternal() { base.OnDestroyInternal(); sAll.Remove(this); }

        public static Camera main
        {
            get { return sAll.FirstOrDefault(c => !c.mDestroyed && c.isActiveAndEnabled && c.gameObject.CompareTag("MainCamera")); }
        }
        public static Camera current { get { return main; } }
        public static Camera[] allCameras { get { return sAll.Where(c => !c.mDestroyed && c.isActiveAndEnabled).ToArray(); } }
        public static int allCamerasCount { get { return allCameras.Length; } }

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture { get; set; }
        public bool allowHDR { get; set; }
        public bool allowMSAA { get; set; }

        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        public Rect pixelRect { get { return new Rect(0, 0, pixelWidth, pixelHeight); } }
        /// <summary>
        /// Setting aspect is ignored in this stub, and the value always comes from the pixel size,
        /// whereas Unity keeps an assigned aspect until ResetAspect.
        /// </summary>
        public float aspect { get { return (float)pixelWidth / pixelHeight; } set { } }

        float HalfHeightAt(float z) { return orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

        /// <summary>Camera-local point (looking down +z) to viewport (x, y in 0..1, z = depth).</summary>
        Vector3 LocalToViewport(Vector3 l)
        {
            float hh = HalfHeightAt(l.z), hw = hh * aspect;
            if (Math.Abs(hh) < 1e-9f) return new Vector3(0.5f, 0.5f, l.z);
            return new Vector3((l.x / hw + 1f) * 0.5f, (l.y / hh + 1f) * 0.5f, l.z);
        }
        Vector3 ViewportToLocal(Vector3 v)
        {
            float hh = HalfHeightAt(v.z), hw = hh * aspect;
            return new Vector3((v.x * 2f - 1f) * hw, (v.y * 2f - 1f) * hh, v.z);
        }
        Vector3 ToLocal(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }
        Vector3 ToWorld(Vector3 local) { return transform.position + transform.rotation * local; }

        public Vector3 WorldToViewportPoint(Vector3 p) { return LocalToViewport(ToLocal(p)); }
        public Vector3 ViewportToWorldPoint(Vector3 v) { return ToWorld(ViewportToLocal(v)); }
        public Vector3 WorldToScreenPoint(Vector3 p) { var v = WorldToViewportPoint(p); return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
        public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z); }
        public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
        public Ray ViewportPointToRay(Vector3 v)
        {
            var near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            return new Ray(near, orthographic ? transform.forward : near - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 s) { return ViewportPointToRay(ScreenToViewportPoint(s)); }

        public Matrix4x4 cameraToWorldMatrix
        {
            get { return Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one) * Matrix4x4.Scale(new Vector3(1, 1, -1)); }
        }
        /// <summary>
        /// The setters of worldToCameraMatrix and projectionMatrix discard the value here, while
        /// Unity uses an assigned matrix in place of the computed one.
        /// </summary>
        public Matrix4x4 worldToCameraMatrix { get { return cameraToWorldMatrix.inverse; } set { } }
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (!orthographic) return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
                float w = orthographicSize * aspect;
                return Matrix4x4.Ortho(-w, w, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
            }
            set { }
        }

        public void Render() { }
        public void ResetAspect() { }
        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView; orthographic = other.orthographic; orthographicSize = other.orthographicSize;
            nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane; cullingMask = other.cullingMask;
            transform.position = other.transform.position; transform.rotation = other.transform.rotation;
        }

        internal override void AfterCopy(Component copy)
        {
            var c = (Camera)copy;
            c.fieldOfView = fieldOfView; c.orthographic = orthographic; c.orthographicSize = orthographicSize;
            c.nearClipPlane = nearClipPlane; c.farClipPlane = farClipPlane; c.cullingMask = cullingMask;
            c.depth = depth; c.targetTexture = targetTexture; c.clearFlags = clearFlags; c.backgroundColor = backgroundColor;
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader in this stub, unlike Unity, which returns null for a shader
        /// it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        /// <summary>
        /// Ids here are string hash codes, so two names can share an id, while Unity hands out a
        /// distinct id for each property name.
        /// </summary>
        public static int PropertyToID(string name) { return name.GetHashCode(); }
    }

    /// <summary>Named float, colour, vector and texture properties; a placeholder shader has every property.</summary>
    public class Material : Object
    {
        Dictionary<string, float> mFloats = new Dictionary<string, float>();
        Dictionary<string, Color> mColors = new Dictionary<string, Color>();
        Dictionary<string, Vector4> mVectors = new Dictionary<string, Vector4>();
        Dictionary<string, Texture> mTextures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> mOffsets = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> mScales = new Dictionary<string, Vector2>();
        readonly HashSet<string> mKeywords = new HashSet<string>();

        public Material(Shader shader) { this.shader = shader; name = "Material"; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public string[] shaderKeywords { get { return mKeywords.ToArray(); } set { mKeywords.Clear(); foreach (var k in value) mKeywords.Add(k); } }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

        public bool HasProperty(string n) { return true; }
        public bool HasProperty(int id) { return true; }
        public void SetFloat(string n, float v) { mFloats[n] = v; }
        public float GetFloat(string n) { return mFloats.TryGetValue(n, out var v) ? v : 0f; }
        public void SetInt(string n, int v) { mFloats[n] = v; }
        public int GetInt(string n) { return (int)GetFloat(n); }
        public void SetColor(string n, Color v) { mColors[n] = v; }
        public Color GetColor(string n) { return mColors.TryGetValue(n, out var v) ? v : Color.white; }
        public void SetVector(string n, Vector4 v) { mVectors[n] = v; }
        public Vector4 GetVector(string n) { return mVectors.TryGetValue(n, out var v) ? v : Vector4.zero; }
        public void SetTexture(string n, Texture v) { mTextures[n] = v; }
        public Texture GetTexture(string n) { return mTextures.TryGetValue(n, out var v) ? v : null; }
        public void SetTextureOffset(string n, Vector2 v) { mOffsets[n] = v; }
        public Vector2 GetTextureOffset(string n) { return mOffsets.TryGetValue(n, out var v) ? v : Vector2.zero; }
        public void SetTextureScale(string n, Vector2 v) { mScales[n] = v; }
        public Vector2 GetTextureScale(string n) { return mScales.TryGetValue(n, out var v) ? v : Vector2.one; }
        public void EnableKeyword(string k) { mKeywords.Add(k); }
        public void DisableKeyword(string k) { mKeywords.Remove(k); }
        public bool IsKeywordEnabled(string k) { return mKeywords.Contains(k); }
        public void CopyPropertiesFromMaterial(Material m)
        {
            mFloats = new Dictionary<string, float>(m.mFloats); mColors = new Dictionary<string, Color>(m.mColors);
            mVectors = new Dictionary<string, Vector4>(m.mVectors); mTextures = new Dictionary<string, Texture>(m.mTextures);
            mOffsets = new Dictionary<string, Vector2>(m.mOffsets); mScales = new Dictionary<string, Vector2>(m.mScales);
        }
        internal override Object CloneAsset() { var m = new Material(this); m.name = name + " (Instance)"; return m; }
    }

    public class Renderer : Component
    {
        internal bool mEnabled = true;
        Material[] mShared = new Material[1];
        bool mInstanced;

        public bool enabled { get { return mEnabled; } set { mEnabled = value; } }
        public bool isVisible { get { return mEnabled && gameObject.activeInHierarchy; } }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public bool receiveShadows { get; set; }
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; }

        public Material sharedMaterial { get { return mShared.Length > 0 ? mShared[0] : null; } set { mShared = new[] { value }; mInstanced = false; } }
        public Material[] sharedMaterials { get { return (Material[])mShared.Clone(); } set { mShared = (Material[])value.Clone(); mInstanced = false; } }
        /// <summary>The first access gives this renderer its own instance of the material.</summary>
        public Material material
        {
            get { Instance(); return mShared.Length > 0 ? mShared[0] : null; }
            set { mShared = new[] { value }; mInstanced = true; }
        }
        public Material[] materials
        {
            get { Instance(); return (Material[])mShared.Clone(); }
            set { mShared = (Material[])value.Clone(); mInstanced = true; }
        }
        void Instance()
        {
            if (mInstanced) return;
            mInstanced = true;
            if (mShared.Length == 0 || mShared[0] == null) mShared = new[] { new Material((Shader)null) { name = name } };
            for (int i = 0; i < mShared.Length; i++)
                if (mShared[i] != null) mShared[i] = (Material)mShared[i].CloneAsset();
        }

        internal virtual Mesh BoundsMesh { get { return null; } }
        public Bounds bounds
        {
            get
            {
                var mesh = BoundsMesh;
                var lb = mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
                var m = transform.localToWorldMatrix;
                var b = new Bounds(m.MultiplyPoint3x4(lb.center), Vector3.zero);
                Vector3 mn = lb.min, mx = lb.max;
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) == 0 ? mn.x : mx.x, (i & 2) == 0 ? mn.y : mx.y, (i & 4) == 0 ? mn.z : mx.z)));
                return b;
            }
        }

        internal override void AfterCopy(Component copy)
        {
            var r = (Renderer)copy;
            // A copy takes only the enabled state, the shared materials and sortingOrder. The
            // sorting layer, shadow and receive-shadow settings fall back to their defaults,
            // whereas Unity's Instantiate copies them all.
            r.mEnabled = mEnabled;
            r.mShared = (Material[])mShared.Clone();
            r.mInstanced = false;
            r.sortingOrder = sortingOrder;
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Mesh BoundsMesh { get { return GetComponent<MeshFilter>()?.sharedMesh; } }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        readonly Dictionary<int, float> mWeights = new Dictionary<int, float>();
        public Mesh sharedMesh { get; set; }
        public Transform rootBone { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Bounds localBounds { get; set; }
        internal override Mesh BoundsMesh { get { return sharedMesh; } }
        public void SetBlendShapeWeight(int index, float value) { mWeights[index] = value; }
        public float GetBlendShapeWeight(int index) { return mWeights.TryGetValue(index, out var w) ? w : 0f; }
        /// <summary>
        /// Copies the shared mesh as it is, without bones or blend-shape weights, whereas Unity
        /// bakes the skinned and blended pose.
        /// </summary>
        public void BakeMesh(Mesh mesh) { if (sharedMesh != null) mesh.CopyFrom(sharedMesh); }
        internal override void AfterCopy(Component copy)
        {
            base.AfterCopy(copy);
            var s = (SkinnedMeshRenderer)copy;
            s.sharedMesh = sharedMesh;
            foreach (var kv in mWeights) s.mWeights[kv.Key] = kv.Value;
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public Vector2 size { get; set; }
        internal override void AfterCopy(Component copy)
        {
            base.AfterCopy(copy);
            var s = (SpriteRenderer)copy;
            s.sprite = sprite; s.color = color; s.flipX = flipX; s.flipY = flipY; s.size = size;
        }
    }

    public sealed class MeshFilter : Component
    {
        Mesh mShared;
        bool mOwned;
        public Mesh sharedMesh { get { return mShared; } set { mShared = value; mOwned = false; } }
        /// <summary>The first access gives this filter its own copy of the mesh.</summary>
        public Mesh mesh
        {
            get
            {
                if (!mOwned)
                {
                    mOwned = true;
                    var m = new Mesh();
                    if (mShared != null) { m.CopyFrom(mShared); m.name = mShared.name + " Instance"; }
                    mShared = m;
                }
                return mShared;
            }
            set { mShared = value; mOwned = true; }
        }
        internal override void AfterCopy(Component copy)
        {
            var f = (MeshFilter)copy;
            f.mShared = mShared;
            f.mOwned = false;
        }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14, ETC_RGB4 = 34 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

    public class Texture : Object
    {
        internal int mWidth, mHeight;
        public virtual int width { get { return mWidth; } set { mWidth = value; } }
        public virtual int height { get { return mHeight; } set { mHeight = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; }
        public float mipMapBias { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] mPixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            mWidth = width; mHeight = height; this.format = format;
            mPixels = new Color[width * height];
            for (int i = 0; i < mPixels.Length; i++) mPixels[i] = new Color(0.8f, 0.8f, 0.8f, 0.8f);
        }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear) : this(width, height, format, mipChain) { }

        internal static Texture2D Blank(int w, int h, string name)
        {
            var t = new Texture2D(w, h);
            for (int i = 0; i < t.mPixels.Length; i++) t.mPixels[i] = Color.white;
            t.name = name;
            return t;
        }

        public TextureFormat format { get; private set; }
        public bool isReadable { get { return true; } }
        /// <summary>
        /// Always 1 in this stub, even with mipChain true, where Unity reports the full chain of
        /// levels.
        /// </summary>
        public int mipmapCount { get { return 1; } }
        public static Texture2D whiteTexture { get { return Blank(4, 4, "white"); } }
        public static Texture2D blackTexture { get { var t = Blank(4, 4, "black"); t.SetPixels(Enumerable.Repeat(Color.black, 16).ToArray()); return t; } }

        public Color GetPixel(int x, int y)
        {
            // Out-of-range coordinates are always clamped here, whatever wrapMode says; Unity
            // repeats them when the wrap mode is Repeat.
            x = Mathf.Clamp(x, 0, mWidth - 1); y = Mathf.Clamp(y, 0, mHeight - 1);
            return mPixels[y * mWidth + x];
        }
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * mWidth - 0.5f, y = v * mHeight - 0.5f;
            int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
            float fx = x - x0, fy = y - y0;
            var a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
            var b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Color.Lerp(a, b, fy);
        }
        public void SetPixel(int x, int y, Color c)
        {
            if (x < 0 || y < 0 || x >= mWidth || y >= mHeight) return;
            mPixels[y * mWidth + x] = c;
        }
        public Color[] GetPixels() { return (Color[])mPixels.Clone(); }
        public Color[] GetPixels(int miplevel) { return GetPixels(); }
        public Color[] GetPixels(int x, int y, int w, int h)
        {
            var r = new Color[w * h];
            for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) r[j * w + i] = GetPixel(x + i, y + j);
            return r;
        }
        public void SetPixels(Color[] colors)
        {
            if (colors.Length != mPixels.Length) throw new ArgumentException("Texture2D.SetPixels: size mismatch");
            Array.Copy(colors, mPixels, colors.Length);
        }
        public void SetPixels(Color[] colors, int miplevel) { SetPixels(colors); }
        public void SetPixels(int x, int y, int w, int h, Color[] colors)
        {
            for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) SetPixel(x + i, y + j, colors[j * w + i]);
        }
        public Color32[] GetPixels32() { return mPixels.Select(c => (Color32)c).ToArray(); }
        public void SetPixels32(Color32[] colors) { SetPixels(colors.Select(c => (Color)c).ToArray()); }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        /// <summary>
        /// makeNoLongerReadable is ignored: pixels stay readable and isReadable stays true, unlike
        /// Unity.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Resize(int w, int h)
        {
            mWidth = w; mHeight = h; mPixels = new Color[w * h];
            return true;
        }
        public bool Resize(int w, int h, TextureFormat f, bool mip) { format = f; return Resize(w, h); }
        public void Compress(bool highQuality) { }

        /// <summary>Reads blank pixels of the requested size (nothing is rendered).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++) SetPixel(destX + i, destY + j, Color.white);
        }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { ReadPixels(source, destX, destY); }

        public bool LoadImage(byte[] data) { return LoadImage(data, false); }
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length == 0) return false;
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { Resize(8, 8); return false; }
            mWidth = img.Width; mHeight = img.Height;
            mPixels = new Color[mWidth * mHeight];
            for (int y = 0; y < mHeight; y++)
                for (int x = 0; x < mWidth; x++)
                {
                    int s = ((mHeight - 1 - y) * mWidth + x) * 4;
                    mPixels[y * mWidth + x] = new Color32(img.Data[s], img.Data[s + 1], img.Data[s + 2], img.Data[s + 3]);
                }
            return true;
        }
        /// <summary>
        /// Ignores the bytes and leaves the pixels as they were, whereas Unity fills the texture
        /// from the raw data.
        /// </summary>
        public bool LoadRawTextureData(byte[] data) { return false; }

        byte[] Rgba()
        {
            var data = new byte[mWidth * mHeight * 4];
            for (int y = 0; y < mHeight; y++)
                for (int x = 0; x < mWidth; x++)
                {
                    Color32 c = mPixels[y * mWidth + x];
                    int d = ((mHeight - 1 - y) * mWidth + x) * 4;
                    data[d] = c.r; data[d + 1] = c.g; data[d + 2] = c.b; data[d + 3] = c.a;
                }
            return data;
        }
        public byte[] EncodeToPNG()
        {
            using (var ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(Rgba(), mWidth, mHeight, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }
        public byte[] EncodeToJPG() { return EncodeToJPG(75); }
        public byte[] EncodeToJPG(int quality)
        {
            using (var ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WriteJpg(Rgba(), mWidth, mHeight, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
                return ms.ToArray();
            }
        }
        internal override Object CloneAsset()
        {
            var t = (Texture2D)base.CloneAsset();
            t.mPixels = (Color[])mPixels.Clone();
            return t;
        }
    }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { mWidth = width; mHeight = height; this.depth = depth; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { }
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool Create() { return true; }
        public void Release() { }
        public bool IsCreated() { return true; }
        public static RenderTexture GetTemporary(int w, int h) { return new RenderTexture(w, h, 0); }
        public static RenderTexture GetTemporary(int w, int h, int d) { return new RenderTexture(w, h, d); }
        public static void ReleaseTemporary(RenderTexture t) { }
    }

    public static class ScreenCapture
    {
        public static Texture2D CaptureScreenshotAsTexture() { return Texture2D.Blank(Screen.width, Screen.height, "Screenshot"); }
        /// <summary>As on a phone: the file name is taken below the persistent data path.</summary>
        public static void CaptureScreenshot(string filename) { File.WriteAllBytes(Application.persistentDataPath + "/" + filename.TrimStart('/'), CaptureScreenshotAsTexture().EncodeToPNG()); }
        /// <summary>
        /// superSize is ignored, so the file has the plain screen size, where Unity multiplies the
        /// resolution by it.
        /// </summary>
        public static void CaptureScreenshot(string filename, int superSize) { CaptureScreenshot(filename); }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Vector4 border { get; private set; }
        public Bounds bounds { get { return new Bounds(new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit, 0), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f)); } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "Sprite" };
        }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) { return Create(texture, rect, pivot, pixelsPerUnit); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            var s = Create(texture, rect, pivot, pixelsPerUnit);
            s.border = border;
            return s;
        }
    }
    public enum SpriteMeshType { FullRect, Tight }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public bool dynamic { get { return true; } }
        public int fontSize { get { return 14; } }
        public Material material { get; set; }
        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }
        /// <summary>
        /// Glyph metrics are made up here. A code point up to 255 is half the size wide, a higher
        /// one the full size, and glyphHeight stays 0. Unity reads these metrics from the font.
        /// </summary>
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size = 0, FontStyle style = FontStyle.Normal)
        {
            int s = size > 0 ? size : 14;
            info = new CharacterInfo { advance = (ch > 255 ? s : s / 2), glyphWidth = ch > 255 ? s : s / 2, size = s };
            return true;
        }
    }
    public struct CharacterInfo { public int advance; public int glyphWidth; public int glyphHeight; public int size; public int index; }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum IndexFormat { UInt16, UInt32 }
}
