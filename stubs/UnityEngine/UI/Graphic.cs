// Stand-in for UnityEngine.UI.Graphic, MaskableGraphic, ICanvasElement and CanvasUpdate (engine
// not available): a graphic holds its colour, material and dirty flags; rendering is plain (a
// rebuild only fills a VertexHelper), colour fades apply at once to the CanvasRenderer.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }

    public interface ICanvasElement
    {
        void Rebuild(CanvasUpdate executing);
        Transform transform { get; }
        void LayoutComplete();
        void GraphicUpdateComplete();
        bool IsDestroyed();
    }

    [RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
    public abstract partial class Graphic : UIBehaviour, ICanvasElement
    {
        protected static Texture2D s_WhiteTexture = Texture2D.whiteTexture;

        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        private RectTransform m_RectTransform;
        private CanvasRenderer m_CanvasRenderer;
        private bool m_VertsDirty, m_MaterialDirty;
        private readonly VertexHelper m_VertexHelper = new VertexHelper();

        public virtual Color color { get { return m_Color; } set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public virtual Material material { get { return m_Material; } set { if (m_Material == value) return; m_Material = value; SetMaterialDirty(); } }
        public virtual Texture mainTexture { get { return s_WhiteTexture; } }

        public RectTransform rectTransform
        {
            get { return m_RectTransform != null ? m_RectTransform : (m_RectTransform = GetComponent<RectTransform>()); }
        }

        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (m_CanvasRenderer == null)
                    m_CanvasRenderer = GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
                return m_CanvasRenderer;
            }
        }

        public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
        /// <summary>
        /// Empty here, where Unity marks the layout for rebuild; the two dirty setters below only
        /// set flags and skip Unity's canvas update queue, so nothing rebuilds until Rebuild is
        /// called.
        /// </summary>
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { m_VertsDirty = true; }
        public virtual void SetMaterialDirty() { m_MaterialDirty = true; }

        // Refills the vertex lists when the vertices are dirty (nothing is drawn).
        public virtual void Rebuild(CanvasUpdate update)
        {
            if (update != CanvasUpdate.PreRender) return;
            if (m_VertsDirty) OnPopulateMesh(m_VertexHelper);
            // The material flag is only cleared, where Unity hands the material to the
            // CanvasRenderer.
            m_VertsDirty = m_MaterialDirty = false;
        }

        public virtual void LayoutComplete() { }
        public virtual void GraphicUpdateComplete() { }

        // One quad over the rect in the graphic's colour.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var r = GetPixelAdjustedRect();
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), color, new Vector2(0f, 0f));
            vh.AddVert(new Vector3(r.xMin, r.yMax), color, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMax), color, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMin), color, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        public virtual void SetNativeSize() { }

        /// <summary>
        /// Never pixel-snapped, unlike Unity on a pixel-perfect, non-world-space canvas.
        /// </summary>
        public Rect GetPixelAdjustedRect() { return rectTransform != null ? rectTransform.rect : new Rect(); }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            // Duration and ignoreTimeScale are ignored and the colour is set at once, where Unity
            // tweens it.
            var c = canvasRenderer.GetColor();
            if (useRGB) { c.r = targetColor.r; c.g = targetColor.g; c.b = targetColor.b; }
            if (useAlpha) c.a = targetColor.a;
            canvasRenderer.SetColor(c);
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            canvasRenderer.SetAlpha(alpha);
        }

        // A raycast is refused by any ICanvasRaycastFilter on the object that says no.
        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            if (!IsActive() || !raycastTarget) return false;
            // Only this object's filters are asked, where Unity also asks its parents' filters.
            foreach (var c in GetComponents<Component>())
            {
                var filter = c as ICanvasRaycastFilter;
                if (filter != null && !filter.IsRaycastLocationValid(sp, eventCamera)) return false;
            }
            return true;
        }

        protected override void OnEnable() { base.OnEnable(); SetAllDirty(); }
        protected override void OnRectTransformDimensionsChange() { SetVerticesDirty(); }
        protected override void OnDidApplyAnimationProperties() { SetAllDirty(); }
    }

    public abstract partial class MaskableGraphic : Graphic
    {
        [SerializeField] private bool m_Maskable = true;
        public bool maskable { get { return m_Maskable; } set { if (m_Maskable == value) return; m_Maskable = value; SetMaterialDirty(); } }
    }
}
