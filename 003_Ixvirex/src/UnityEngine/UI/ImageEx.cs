namespace UnityEngine.UI
{
    /// <summary>
    /// Image with a colour per corner (blended over the quad and tinted by color) and an optional
    /// mirror flip.
    /// </summary>
    [AddComponentMenu("UI/Extensions/ImageEx")]
    public class ImageEx : Image
    {
        public enum FlipType
        {
            None,
            Horizontal,
        }

        [SerializeField] private FlipType m_FlipType = FlipType.None;
        [SerializeField] private Color m_LeftTopColor = Color.white;
        [SerializeField] private Color m_RightTopColor = Color.white;
        [SerializeField] private Color m_LeftBottomColor = Color.white;
        [SerializeField] private Color m_RightBottomColor = Color.white;

        public FlipType flipType { get { return m_FlipType; } set { m_FlipType = value; SetVerticesDirty(); } }
        public Color leftTopColor { get { return m_LeftTopColor; } set { m_LeftTopColor = value; SetVerticesDirty(); } }
        public Color rightTopColor { get { return m_RightTopColor; } set { m_RightTopColor = value; SetVerticesDirty(); } }
        public Color rightBottomColor { get { return m_RightBottomColor; } set { m_RightBottomColor = value; SetVerticesDirty(); } }

        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            base.OnPopulateMesh(toFill);

            var r = GetPixelAdjustedRect();
            if (r.width <= 0 || r.height <= 0)
                return;

            var v = new UIVertex();
            for (int i = 0; i < toFill.currentVertCount; i++)
            {
                toFill.PopulateUIVertex(ref v, i);
                // The corner colour is blended by where the vertex sits in the rect, before the
                // flip, so the colours flip along with the picture.
                float tx = Mathf.Clamp01((v.position.x - r.xMin) / r.width);
                float ty = Mathf.Clamp01((v.position.y - r.yMin) / r.height);
                var bottom = Color.Lerp(m_LeftBottomColor, m_RightBottomColor, tx);
                var top = Color.Lerp(m_LeftTopColor, m_RightTopColor, tx);
                v.color = (Color32)((Color)v.color * Color.Lerp(bottom, top, ty));
                if (m_FlipType == FlipType.Horizontal)
                    v.position.x = r.xMin + r.xMax - v.position.x;
                toFill.SetUIVertex(v, i);
            }
        }
    }
}
