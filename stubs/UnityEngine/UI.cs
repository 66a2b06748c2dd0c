// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems, Canvas, CanvasGroup): component
// state and events, no layout and no drawing. Graphics whose mesh is dirty are rebuilt at the end of
// the frame (OnPopulateMesh, then the mesh effects), so text fitting and effects run as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the state of Unity's UI components and raises their events, but most rendering and
    /// input effects are absent. Enabling or recolouring a graphic marks it dirty.
    /// Canvas.ForceUpdateCanvases then rebuilds every dirty, active graphic and stores the vertices
    /// in LastMesh. Pointer handlers, toggles, sliders and input fields change values and invoke
    /// their UnityEvents, while layout groups, scalers, masks and event system queries do nothing.
    /// </summary>
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
        public float planeDistance { get; set; } = 100f;
        public bool pixelPerfect { get; set; }
        public bool isRootCanvas { get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; } }
        public Canvas rootCanvas { get { Canvas c = this; foreach (var p in GetComponentsInParent<Canvas>()) c = p; return c; } }
        public Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }
        public static void ForceUpdateCanvases() { CanvasUpdateRegistry.PerformUpdate(); }
        internal override void AfterCopy(Component copy)
        {
            var c = (Canvas)copy;
            // A copy gets only these four settings, and its sorting layer, scale factor and other
            // values stay at their defaults; Unity's Instantiate copies every setting.
            c.renderMode = renderMode; c.worldCamera = worldCamera; c.sortingOrder = sortingOrder; c.overrideSorting = overrideSorting;
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
        internal override void AfterCopy(Component copy)
        {
            var g = (CanvasGroup)copy;
            g.alpha = alpha; g.interactable = interactable; g.blocksRaycasts = blocksRaycasts; g.ignoreParentGroups = ignoreParentGroups;
        }
    }

    public sealed class CanvasRenderer : Component
    {
        float mAlpha = 1f;
        Color mColor = Color.white;
        public bool cull { get; set; }
        public void SetAlpha(float a) { mAlpha = a; }
        public float GetAlpha() { return mAlpha; }
        public void SetColor(Color c) { mColor = c; }
        public Color GetColor() { return mColor; }
        public void Clear() { }
        internal override void AfterCopy(Component copy) { ((CanvasRenderer)copy).mAlpha = mAlpha; ((CanvasRenderer)copy).mColor = mColor; }
    }

    public static class RectTransformUtility
    {
        static bool ToLocal(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 local)
        {
            if (cam == null)
            {
                local = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
                return true;
            }
            var ray = cam.ScreenPointToRay(screenPoint);
            var plane = new Plane(rect.rotation * Vector3.back, rect.position);
            if (!plane.Raycast(ray, out float enter)) { local = Vector3.zero; return false; }
            local = rect.InverseTransformPoint(ray.GetPoint(enter));
            return true;
        }
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            bool ok = ToLocal(rect, screenPoint, cam, out Vector3 l);
            localPoint = new Vector2(l.x, l.y);
            return ok;
        }
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            bool ok = ToLocal(rect, screenPoint, cam, out Vector3 l);
            worldPoint = rect.TransformPoint(l);
            return ok;
        }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) { return RectangleContainsScreenPoint(rect, screenPoint, null); }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            return ToLocal(rect, screenPoint, cam, out Vector3 l) && rect.rect.Contains(new Vector2(l.x, l.y));
        }
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
        public bool IsDestroyed() { return this == null; }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is ignored, so currentInputModule is always null; in Unity it
        /// is that system's current input module.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { currentInputModule = null; }
        public object currentInputModule { get; private set; }
        public GameObject selectedObject { get; set; }
        public bool used { get; private set; }
        public void Use() { used = true; }
        public void Reset() { used = false; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public float distance;
        public Vector3 worldPosition;
        public Vector3 worldNormal;
        public Vector2 screenPosition;
        public bool isValid { get { return gameObject != null; } }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 scrollDelta { get; set; }
        public int pointerId { get; set; }
        public int clickCount { get; set; } = 1;
        public float clickTime { get; set; }
        public InputButton button { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; } = true;
        public bool useDragThreshold { get; set; } = true;
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public Camera enterEventCamera { get; set; }
        public Camera pressEventCamera { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public bool IsPointerMoving() { return delta.sqrMagnitude > 0; }
        public override string ToString() { return "position " + position + " delta " + delta; }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }
        public GameObject firstSelectedGameObject { get; set; }
        public bool sendNavigationEvents { get; set; } = true;
        public int pixelDragThreshold { get; set; } = 10;
        /// <summary>
        /// Always false here, and no pointer is ever over an object; RaycastAll only empties the
        /// list, so it reports no hits.
        /// </summary>
        public bool alreadySelecting { get { return false; } }
        protected override void OnEnable() { current = this; }
        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
        /// <summary>
        /// The event data is ignored and no OnSelect or OnDeselect is sent; Unity's method sends
        /// both to the objects losing and gaining selection.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData data) { currentSelectedGameObject = selected; }
        public bool IsPointerOverGameObject() { return false; }
        public bool IsPointerOverGameObject(int pointerId) { return false; }
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { raycastResults.Clear(); }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick((PointerEventData)d);
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp((PointerEventData)d);
        public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, d) => h.OnBeginDrag((PointerEventData)d);
        public static readonly EventFunction<IDragHandler> dragHandler = (h, d) => h.OnDrag((PointerEventData)d);
        public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, d) => h.OnEndDrag((PointerEventData)d);
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            bool any = false;
            foreach (var h in target.GetComponents<T>())
            {
                if (h is Behaviour b && !b.isActiveAndEnabled) continue;
                // If a handler throws here, the loop stops and the exception reaches the caller;
                // Unity logs it and goes on to the next handler.
                functor(h, eventData);
                any = true;
            }
            return any;
        }
    }
}

namespace UnityEngine.UI
{
    public enum CanvasUpdate { Prelayout, Layout, PostLayout, PreRender, LatePreRender }

    internal static class CanvasUpdateRegistry
    {
        static readonly HashSet<Graphic> sDirty = new HashSet<Graphic>();
        public static void MarkDirty(Graphic g) { sDirty.Add(g); }
        public static void PerformUpdate()
        {
            var batch = sDirty.ToArray();
            sDirty.Clear();
            foreach (var g in batch)
                if (!g.mDestroyed && g.IsActive()) g.Rebuild(CanvasUpdate.PreRender);
        }
        internal static void Clear() { sDirty.Clear(); }
    }

    public interface IMeshModifier { void ModifyMesh(VertexHelper verts); }

    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;
        [SerializeField] bool m_RaycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; SetVerticesDirty(); } }
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }
        public virtual Material materialForRendering { get { return material; } }
        public virtual Texture mainTexture { get { return null; } }
        public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
        public CanvasRenderer canvasRenderer
        {
            get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); }
        }
        /// <summary>
        /// Always 0 here; Unity reports the graphic's draw depth, or -1 when it isn't drawn.
        /// </summary>
        public int depth { get { return 0; } }
        public float pixelsPerUnit { get { var c = canvas; return c == null ? 1f : c.referencePixelsPerUnit / 100f; } }

        protected override void OnEnable() { SetAllDirty(); }

        public virtual void SetAllDirty() { SetVerticesDirty(); }
        public virtual void SetVerticesDirty() { if (!mDestroyed) CanvasUpdateRegistry.MarkDirty(this); }
        /// <summary>
        /// Both do nothing here, while Unity queues a layout or material rebuild.
        /// </summary>
        public virtual void SetLayoutDirty() { }
        public virtual void SetMaterialDirty() { }
        public virtual void SetNativeSize() { }

        /// <summary>Stand-in only: the vertices of the last mesh built for this graphic.</summary>
        public List<UIVertex> LastMesh { get; private set; } = new List<UIVertex>();

        public virtual void Rebuild(CanvasUpdate update)
        {
            if (update != CanvasUpdate.PreRender) return;
            var vh = new VertexHelper();
            OnPopulateMesh(vh);
            foreach (var m in GetComponents<IMeshModifier>())
                if (!(m is Behaviour b) || b.isActiveAndEnabled) m.ModifyMesh(vh);
            LastMesh = vh.Vertices();
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var r = rectTransform != null ? rectTransform.rect : new Rect(0, 0, 0, 0);
            vh.Clear();
            Color32 c = color;
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0, 0));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1, 0));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        /// <summary>
        /// Both return their input unchanged; Unity snaps to whole pixels on a pixel-perfect
        /// canvas.
        /// </summary>
        public Vector2 PixelAdjustPoint(Vector2 point) { return point; }
        public Rect GetPixelAdjustedRect() { return rectTransform.rect; }

        /// <summary>Fades the canvas renderer's alpha (not the colour) over duration.</summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            if (mFade != null) StopCoroutine(mFade);
            mFade = null;
            if (duration <= 0 || !gameObject.activeInHierarchy) { canvasRenderer.SetAlpha(alpha); return; }
            mFade = StartCoroutine(Fade(canvasRenderer.GetAlpha(), alpha, duration, ignoreTimeScale));
        }
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            // Sets the whole colour at once, alpha included even when useAlpha is false, and does
            // not fade it; Unity tweens the colour over the duration and keeps the current alpha
            // unless useAlpha is set.
            canvasRenderer.SetColor(targetColor);
            if (useAlpha) CrossFadeAlpha(targetColor.a, duration, ignoreTimeScale);
        }
        Coroutine mFade;
        IEnumerator Fade(float from, float to, float duration, bool unscaled)
        {
            float t = 0;
            while (t < duration)
            {
                t += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
                canvasRenderer.SetAlpha(Mathf.Lerp(from, to, t / duration));
                yield return null;
            }
            canvasRenderer.SetAlpha(to);
            mFade = null;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    /// <summary>
    /// Builds the same full quad as any graphic and uses no sprite UVs, whatever the type, fill or
    /// preserveAspect settings; Unity slices, tiles, fills and crops the mesh by these settings.
    /// </summary>
    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public enum OriginHorizontal { Left, Right }
        public enum OriginVertical { Bottom, Top }
        public enum Origin360 { Bottom, Right, Top, Left }

        [SerializeField] Sprite m_Sprite;
        [SerializeField] Type m_Type;
        [SerializeField] float m_FillAmount = 1f;
        [SerializeField] bool m_PreserveAspect;
        Sprite m_OverrideSprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; SetAllDirty(); } }
        public Sprite overrideSprite { get { return m_OverrideSprite ?? m_Sprite; } set { m_OverrideSprite = value; } }
        public Type type { get { return m_Type; } set { m_Type = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public FillMethod fillMethod { get; set; }
        public int fillOrigin { get; set; }
        public bool fillClockwise { get; set; } = true;
        public bool fillCenter { get; set; } = true;
        public bool preserveAspect { get { return m_PreserveAspect; } set { m_PreserveAspect = value; } }
        public override Texture mainTexture { get { return overrideSprite != null ? overrideSprite.texture : null; } }
        public override void SetNativeSize()
        {
            // Uses the sprite's pixel size as is; Unity divides it by the sprite's pixels per unit
            // over the canvas reference pixels per unit.
            if (overrideSprite != null && rectTransform != null) rectTransform.sizeDelta = overrideSprite.rect.size;
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
        /// <summary>
        /// The uvRect is stored but never reaches a mesh, and setting texture marks nothing dirty.
        /// </summary>
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
        public override Texture mainTexture { get { return m_Texture; } }
    }

    public struct TextGenerationSettings
    {
        public Font font;
        public Color color;
        public int fontSize;
        public float lineSpacing;
        public bool richText;
        public float scaleFactor;
        public FontStyle fontStyle;
        public TextAnchor textAnchor;
        public bool alignByGeometry;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize;
        public int resizeTextMaxSize;
        public bool updateBounds;
        public VerticalWrapMode verticalOverflow;
        public HorizontalWrapMode horizontalOverflow;
        public Vector2 generationExtents;
        public Vector2 pivot;
        public bool generateOutOfBounds;
    }

    public struct UILineInfo { public int startCharIdx; public int height; public float topY; public float leading; }

    /// <summary>
    /// Lays text out in quads: a character above U+00FF is fontSize wide, others half that; lines are
    /// fontSize × lineSpacing high; wrapping at the width and truncation at the height as the settings say.
    /// Every character (line breaks too) has a quad, and one more quad ends the list, as in Unity.
    /// </summary>
    public class TextGenerator
    {
        readonly List<UIVertex> mVerts = new List<UIVertex>();
        readonly List<UILineInfo> mLines = new List<UILineInfo>();
        public IList<UIVertex> verts { get { return mVerts; } }
        public IList<UILineInfo> lines { get { return mLines; } }
        public int vertexCount { get { return mVerts.Count; } }
        public int characterCount { get; private set; }
        public int characterCountVisible { get; private set; }
        public int lineCount { get { return mLines.Count; } }
        public int fontSizeUsedForBestFit { get; private set; }
        public Rect rectExtents { get; private set; }

        public static float CharWidth(char c, int size) { return c == '\n' ? 0 : c > 255 ? size : size * 0.5f; }

        /// <summary>
        /// Font, style, alignment and pivot are ignored, so lines start at the left edge. Rich text
        /// tags are laid out as ordinary characters, and the method always returns true. Unity
        /// aligns the lines and strips the markup.
        /// </summary>
        public bool Populate(string str, TextGenerationSettings s)
        {
            mVerts.Clear(); mLines.Clear();
            str = str ?? "";
            int size = s.fontSize > 0 ? s.fontSize : 14;
            fontSizeUsedForBestFit = size;
            float lineH = size * (s.lineSpacing > 0 ? s.lineSpacing : 1f);
            float w = s.generationExtents.x, h = s.generationExtents.y;
            bool wrap = s.horizontalOverflow == HorizontalWrapMode.Wrap && w > 0;
            bool truncate = s.verticalOverflow == VerticalWrapMode.Truncate && h > 0;
            float x = 0, y = 0;
            int visible = 0;
            mLines.Add(new UILineInfo { startCharIdx = 0, height = (int)lineH, topY = 0 });
            bool cut = false;
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                float cw = CharWidth(c, size);
                if (c == '\n' || (wrap && x + cw > w && x > 0))
                {
                    if (truncate && (mLines.Count + 1) * lineH > h + 0.01f) { cut = true; }
                    else
                    {
                        y -= lineH; x = 0;
                        mLines.Add(new UILineInfo { startCharIdx = c == '\n' ? i + 1 : i, height = (int)lineH, topY = y });
                    }
                }
                if (cut) break;
                if (truncate && lineH > h + 0.01f) break;
                AddQuad(x, y - lineH, c == '\n' ? 0 : cw, lineH, s.color);
                if (c != '\n') x += cw;
                visible++;
            }
            characterCount = str.Length;
            characterCountVisible = visible;
            AddQuad(x, y - lineH, 0, lineH, s.color);
            rectExtents = new Rect(0, y - lineH, w, -y + lineH);
            return true;
        }

        void AddQuad(float x, float y, float cw, float ch, Color c)
        {
            mVerts.Add(new UIVertex { position = new Vector3(x, y + ch), color = c });
            mVerts.Add(new UIVertex { position = new Vector3(x + cw, y + ch), color = c });
            mVerts.Add(new UIVertex { position = new Vector3(x + cw, y), color = c });
            mVerts.Add(new UIVertex { position = new Vector3(x, y), color = c });
        }

        public float GetPreferredWidth(string str, TextGenerationSettings s)
        {
            int size = s.fontSize > 0 ? s.fontSize : 14;
            return (str ?? "").Split('\n').Select(l => l.Sum(c => CharWidth(c, size))).DefaultIfEmpty(0).Max();
        }
        public float GetPreferredHeight(string str, TextGenerationSettings s)
        {
            var copy = s;
            copy.verticalOverflow = VerticalWrapMode.Overflow;
            Populate(str, copy);
            int size = s.fontSize > 0 ? s.fontSize : 14;
            return lineCount * size * (s.lineSpacing > 0 ? s.lineSpacing : 1f);
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize = 14;
        [SerializeField] int m_MinSize = 10;
        [SerializeField] int m_MaxSize = 40;
        [SerializeField] bool m_BestFit;
        [SerializeField] TextAnchor m_Alignment;
        [SerializeField] float m_LineSpacing = 1f;
        [SerializeField] bool m_RichText = true;
        [SerializeField] FontStyle m_FontStyle;
        [SerializeField] HorizontalWrapMode m_HorizontalOverflow;
        [SerializeField] VerticalWrapMode m_VerticalOverflow;
        protected bool m_DisableFontTextureRebuiltCallback;
        TextGenerator mGenerator;

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                if (m_Text == (value ?? "")) return;
                m_Text = value ?? "";
                SetVerticesDirty();
            }
        }
        public Font font { get { return m_Font; } set { m_Font = value; SetAllDirty(); } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; SetVerticesDirty(); } }
        public int resizeTextMinSize { get { return m_MinSize; } set { m_MinSize = value; } }
        public int resizeTextMaxSize { get { return m_MaxSize; } set { m_MaxSize = value; } }
        public bool resizeTextForBestFit { get { return m_BestFit; } set { m_BestFit = value; SetVerticesDirty(); } }
        /// <summary>
        /// These four setters only store the value and do not rebuild the mesh, unlike Unity's,
        /// which mark vertices and layout dirty.
        /// </summary>
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
        public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; } }
        public bool supportRichText { get { return m_RichText; } set { m_RichText = value; } }
        public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; } }
        public HorizontalWrapMode horizontalOverflow { get { return m_HorizontalOverflow; } set { m_HorizontalOverflow = value; } }
        public VerticalWrapMode verticalOverflow { get { return m_VerticalOverflow; } set { m_VerticalOverflow = value; } }
        public bool alignByGeometry { get; set; }
        public TextGenerator cachedTextGenerator { get { return mGenerator ?? (mGenerator = new TextGenerator()); } }
        public TextGenerator cachedTextGeneratorForLayout { get { return new TextGenerator(); } }
        public float preferredWidth { get { return cachedTextGeneratorForLayout.GetPreferredWidth(m_Text, GetGenerationSettings(Vector2.zero)); } }
        public float preferredHeight
        {
            get { return cachedTextGeneratorForLayout.GetPreferredHeight(m_Text, GetGenerationSettings(new Vector2(rectTransform != null ? rectTransform.rect.width : 0, 0))); }
        }
        public override Texture mainTexture { get { return null; } }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            return new TextGenerationSettings
            {
                font = m_Font, color = color, fontSize = m_FontSize, lineSpacing = m_LineSpacing, richText = m_RichText,
                scaleFactor = 1f, fontStyle = m_FontStyle, textAnchor = m_Alignment, resizeTextForBestFit = m_BestFit,
                resizeTextMinSize = m_MinSize, resizeTextMaxSize = m_MaxSize, updateBounds = false,
                verticalOverflow = m_VerticalOverflow, horizontalOverflow = m_HorizontalOverflow,
                generationExtents = extents, pivot = rectTransform != null ? rectTransform.pivot : new Vector2(0.5f, 0.5f)
            };
        }

        public static Vector2 GetTextAnchorPivot(TextAnchor anchor)
        {
            int i = (int)anchor;
            return new Vector2((i % 3) * 0.5f, 1f - (i / 3) * 0.5f);
        }

        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            var extents = rectTransform != null ? rectTransform.rect.size : Vector2.zero;
            var settings = GetGenerationSettings(extents);
            if (m_BestFit)
            {
                for (int size = m_MaxSize; size >= m_MinSize; size--)
                {
                    settings.fontSize = size;
                    cachedTextGenerator.Populate(m_Text, settings);
                    if (cachedTextGenerator.characterCountVisible == m_Text.Length) break;
                }
            }
            else cachedTextGenerator.Populate(m_Text, settings);
            toFill.Clear();
            var verts = cachedTextGenerator.verts;
            var quad = new UIVertex[4];
            for (int i = 0; i < verts.Count - 4; i += 4)
            {
                for (int k = 0; k < 4; k++) quad[k] = verts[i + k];
                toFill.AddUIVertexQuad(quad);
            }
        }
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector2 uv0, uv1, uv2, uv3;
        /// <summary>
        /// Unity's simpleVert also sets a tangent; here tangent stays zero.
        /// </summary>
        public static UIVertex simpleVert { get { return new UIVertex { color = new Color32(255, 255, 255, 255), normal = Vector3.back }; } }
    }

    public class VertexHelper : IDisposable
    {
        readonly List<UIVertex> mVerts = new List<UIVertex>();
        readonly List<int> mIndices = new List<int>();

        public VertexHelper() { }
        /// <summary>
        /// The mesh is ignored and the helper starts empty; Unity's constructor loads that mesh's
        /// vertices and indices.
        /// </summary>
        public VertexHelper(Mesh m) { }
        public int currentVertCount { get { return mVerts.Count; } }
        public void Clear() { mVerts.Clear(); mIndices.Clear(); }
        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = mVerts[i]; }
        public void SetUIVertex(UIVertex vertex, int i) { mVerts[i] = vertex; }
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0) { mVerts.Add(new UIVertex { position = position, color = color, uv0 = uv0 }); }
        public void AddVert(UIVertex v) { mVerts.Add(v); }
        public void AddTriangle(int a, int b, int c) { mIndices.Add(a); mIndices.Add(b); mIndices.Add(c); }
        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int start = mVerts.Count;
            for (int i = 0; i < 4; i++) mVerts.Add(verts[i]);
            AddTriangle(start, start + 1, start + 2);
            AddTriangle(start + 2, start + 3, start);
        }
        public void AddUIVertexStream(List<UIVertex> verts, List<int> indices)
        {
            int start = mVerts.Count;
            mVerts.AddRange(verts);
            foreach (var i in indices) mIndices.Add(start + i);
        }
        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            for (int i = 0; i < verts.Count; i++) { mIndices.Add(mVerts.Count); mVerts.Add(verts[i]); }
        }
        /// <summary>One vertex per triangle corner, six per quad.</summary>
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (var i in mIndices) stream.Add(mVerts[i]);
        }
        public void FillMesh(Mesh mesh)
        {
            // Only positions and triangles go into the mesh here; Unity also writes colours,
            // normals, tangents and UV channels.
            mesh.vertices = mVerts.Select(v => v.position).ToArray();
            mesh.triangles = mIndices.ToArray();
        }
        internal List<UIVertex> Vertices() { return new List<UIVertex>(mVerts); }
        public void Dispose() { }
    }

    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        public Graphic graphic { get { return GetComponent<Graphic>(); } }
        protected override void OnEnable() { if (graphic != null) graphic.SetVerticesDirty(); }
        protected override void OnDisable() { if (graphic != null) graphic.SetVerticesDirty(); }
        public abstract void ModifyMesh(VertexHelper vh);
        public virtual void ModifyMesh(Mesh mesh) { }
    }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor { get; set; } = new Color(0, 0, 0, 0.5f);
        public Vector2 effectDistance { get; set; } = new Vector2(1, -1);
        /// <summary>
        /// Leaves the mesh as it is, so neither Shadow nor Outline adds vertices here; Unity's
        /// Shadow adds an offset copy in effectColor, and Outline adds four.
        /// </summary>
        public override void ModifyMesh(VertexHelper vh) { }
    }
    public class Outline : Shadow { }

    // ---------------- selectables ----------------
    public enum Transition { None, ColorTint, SpriteSwap, Animation }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
        public static ColorBlock defaultColorBlock
        {
            // Highlighted is plain white here, where Unity's default is a light grey.
            get { return new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = new Color(0.78f, 0.78f, 0.78f), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f), colorMultiplier = 1, fadeDuration = 0.1f }; }
        }
    }

    [Serializable]
    public struct SpriteState { public Sprite highlightedSprite, pressedSprite, disabledSprite; }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
        public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }
        public Transition transition { get; set; } = Transition.ColorTint;
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        public SpriteState spriteState { get; set; }

        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            foreach (var g in GetComponentsInParent<CanvasGroup>())
            {
                if (!g.interactable) return false;
                if (g.ignoreParentGroups) break;
            }
            return true;
        }
        public virtual void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
        /// <summary>
        /// These handlers do nothing here, so no colour tint, sprite swap or animation transition
        /// is ever applied. Unity's handlers update the selection state and also select the object
        /// on pointer down.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            Press();
        }
        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ToggleTransition { None, Fade }
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        public ToggleTransition toggleTransition = ToggleTransition.Fade;
        public Graphic graphic;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null) m_Group.UnregisterToggle(this);
                m_Group = value;
                if (m_Group != null && IsActive()) m_Group.RegisterToggle(this);
                if (m_Group != null && m_IsOn && IsActive()) m_Group.NotifyToggleOn(this);
            }
        }

        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }
        /// <summary>Newer Unity's silent setter; the stand-in offers it for hosts only.</summary>
        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    // The group turns the other toggles off through isOn, so they fire
                    // onValueChanged even when this change came from SetIsOnWithoutNotify; Unity
                    // passes the silent mode on to them.
                    m_Group.NotifyToggleOn(this);
                }
            }
            // Alpha jumps straight to 1 or 0 whatever toggleTransition says; with Fade, Unity
            // cross-fades it over a short duration.
            if (graphic != null) graphic.canvasRenderer.SetAlpha(m_IsOn ? 1f : 0f);
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        protected override void OnEnable()
        {
            if (m_Group != null) m_Group.RegisterToggle(this);
        }
        protected override void OnDisable()
        {
            if (m_Group != null) m_Group.UnregisterToggle(this);
        }
        protected override void Start()
        {
            if (m_Group != null && m_IsOn) m_Group.NotifyToggleOn(this);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
        public virtual void OnSubmit(BaseEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;
        readonly List<Toggle> mToggles = new List<Toggle>();
        public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

        public void RegisterToggle(Toggle t) { if (!mToggles.Contains(t)) mToggles.Add(t); }
        public void UnregisterToggle(Toggle t) { mToggles.Remove(t); }
        public void NotifyToggleOn(Toggle t)
        {
            // A toggle that isn't in the group still turns every member off here; Unity throws an
            // ArgumentException for it.
            foreach (var other in mToggles.ToArray())
                if (other != t) other.isOn = false;
        }
        public bool AnyTogglesOn() { return mToggles.Any(t => t.isOn); }
        public IEnumerable<Toggle> ActiveToggles() { return mToggles.Where(t => t.isOn); }
        public void SetAllTogglesOff()
        {
            bool old = m_AllowSwitchOff;
            m_AllowSwitchOff = true;
            foreach (var t in mToggles.ToArray()) t.isOn = false;
            m_AllowSwitchOff = old;
        }
    }

    public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();
        public RectTransform fillRect;
        public RectTransform handleRect;
        public Direction direction;

        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, true); } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value, true); } }
        public virtual float value { get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; } set { Set(value, true); } }
        public float normalizedValue
        {
            get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0 : Mathf.InverseLerp(m_MinValue, m_MaxValue, value); }
            set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
        }
        protected virtual void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }
        /// <summary>
        /// Dragging does not change the value, and fillRect, handleRect and direction are never
        /// used to place anything; Unity moves the value with the pointer and updates both rects.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { }
    }

    public class Scrollbar : Selectable, IDragHandler
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        [SerializeField] float m_Value;
        [SerializeField] float m_Size = 0.2f;
        [SerializeField] ScrollEvent m_OnValueChanged = new ScrollEvent();
        public RectTransform handleRect;
        public Direction direction;
        /// <summary>
        /// numberOfSteps is stored but never rounds value, and the handle is never resized or
        /// moved; Unity snaps the value to the step count.
        /// </summary>
        public int numberOfSteps { get; set; }
        public ScrollEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (m_Value == v) return;
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }
        public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
        public virtual void OnDrag(PointerEventData eventData) { }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public bool inertia = true;
        public Scrollbar horizontalScrollbar;
        public Scrollbar verticalScrollbar;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        public Vector2 velocity { get; set; }
        public Vector2 normalizedPosition { get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); } set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; } }
        /// <summary>
        /// Both positions are plain stored values, so moving the content does not change them and
        /// setting them does not move the content; Unity derives them from the content and viewport
        /// bounds.
        /// </summary>
        public float horizontalNormalizedPosition { get; set; }
        public float verticalNormalizedPosition { get; set; } = 1f;
        public void StopMovement() { velocity = Vector2.zero; }
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData)
        {
            // Any mouse button moves the content by the raw pointer delta, with no bounds,
            // elasticity, inertia or scrollbar update, and the event carries the unchanged stored
            // position. Unity drags with the left button only, measured in viewport space.
            if (content == null) return;
            var d = eventData.delta;
            content.anchoredPosition += new Vector2(horizontal ? d.x : 0, vertical ? d.y : 0);
            onValueChanged.Invoke(normalizedPosition);
        }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }

    public class InputField : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [SerializeField] protected string m_Text = "";
        [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] int m_CharacterLimit;
        [SerializeField] ContentType m_ContentType;
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        OnValidateInput m_OnValidateInput;

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
                if (m_Text == value) return;
                m_Text = value;
                // Only Password changes the label, and characterValidation and contentType never
                // filter the value. The placeholder stays as it is. Unity validates each character
                // and hides the placeholder while text is present.
                if (m_TextComponent != null) m_TextComponent.text = m_ContentType == ContentType.Password ? new string('*', value.Length) : value;
                m_OnValueChanged.Invoke(m_Text);
            }
        }
        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }
        public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; } }
        public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = value; } }
        public ContentType contentType { get { return m_ContentType; } set { m_ContentType = value; } }
        public InputType inputType { get; set; }
        public LineType lineType { get; set; }
        public CharacterValidation characterValidation { get; set; }
        public TouchScreenKeyboardType keyboardType { get; set; }
        public bool readOnly { get; set; }
        public bool isFocused { get; private set; }
        public bool multiLine { get { return lineType != LineType.SingleLine; } }
        public int caretPosition { get; set; }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public OnChangeEvent onValueChange { get { return m_OnValueChanged; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnValidateInput onValidateInput { get { return m_OnValidateInput; } set { m_OnValidateInput = value; } }

        public void ActivateInputField() { isFocused = true; }
        public void DeactivateInputField() { if (isFocused) { isFocused = false; m_OnEndEdit.Invoke(m_Text); } }
        /// <summary>
        /// Hides Selectable.Select, so the field is focused but the EventSystem selection is left
        /// unchanged; Unity's Select selects the object.
        /// </summary>
        public void Select() { isFocused = true; }
        public void ForceLabelUpdate() { }

        /// <summary>Stand-in only: the user types these characters (validated one by one), then leaves the field.</summary>
        public void Type(string characters)
        {
            isFocused = true;
            foreach (char ch in characters)
            {
                char c = ch;
                if (m_OnValidateInput != null) c = m_OnValidateInput(m_Text, m_Text.Length, c);
                if (c == '\0') continue;
                if (m_CharacterLimit > 0 && m_Text.Length >= m_CharacterLimit) continue;
                text = m_Text + c;
            }
            DeactivateInputField();
        }

        /// <summary>
        /// Any button focuses the field here, while Unity's handler acts on the left button only.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { ActivateInputField(); }
        /// <summary>
        /// Submitting here ends editing and fires onEndEdit; Unity's OnSubmit activates the field
        /// when it isn't focused.
        /// </summary>
        public virtual void OnSubmit(BaseEventData eventData) { DeactivateInputField(); }
    }

    public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

    public class Mask : UIBehaviour { public bool showMaskGraphic { get; set; } = true; }
    public class RectMask2D : UIBehaviour { }

    /// <summary>
    /// None of these settings changes any canvas's scaleFactor here, unlike Unity, which computes
    /// it from the screen size.
    /// </summary>
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
        public ScaleMode uiScaleMode { get; set; }
        public ScreenMatchMode screenMatchMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public float matchWidthOrHeight { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
        public TextAnchor childAlignment { get; set; }
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }
        public enum Axis { Horizontal, Vertical }
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
        public Corner startCorner { get; set; }
        public Axis startAxis { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
        public bool childControlWidth { get; set; }
        public bool childControlHeight { get; set; }
    }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
        public void SetLayoutHorizontal() { }
        public void SetLayoutVertical() { }
    }

    public class LayoutElement : UIBehaviour
    {
        public float minWidth { get; set; } = -1;
        public float minHeight { get; set; } = -1;
        public float preferredWidth { get; set; } = -1;
        public float preferredHeight { get; set; } = -1;
        public bool ignoreLayout { get; set; }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
    }
}

namespace UnityEngine.U2D
{
    /// <summary>A sprite atlas: its sprites are blank placeholders of their names (the art is absent).</summary>
    public class SpriteAtlas : Object
    {
        readonly Dictionary<string, Sprite> mSprites = new Dictionary<string, Sprite>();
        public int spriteCount { get { return mSprites.Count; } }
        public Sprite GetSprite(string name)
        {
            // An unknown name gets a new blank sprite that is cached, so spriteCount counts only
            // names already asked for. Unity returns null for a name that isn't in the atlas.
            if (!mSprites.TryGetValue(name, out var s))
            {
                s = (Sprite)AssetFiles.Placeholder(typeof(Sprite), name);
                mSprites[name] = s;
            }
            return s;
        }
        public int GetSprites(Sprite[] sprites) { var all = mSprites.Values.ToArray(); Array.Copy(all, sprites, Math.Min(all.Length, sprites.Length)); return all.Length; }
    }
}
