namespace UnityEngine.UI
{
    /// <summary>
    /// Rawiamge extended to not render if the Texture is null (clears vertex data)
    /// </summary>
    [AddComponentMenu("UI/Extensions/RawImageEx")]
    public class RawImageEx : RawImage
    {
        protected override void OnPopulateMesh(VertexHelper helper)
        {
            // Clearing first means a missing texture leaves no stale vertices and draws nothing.
            helper.Clear();
            if(texture)
                base.OnPopulateMesh(helper);
        }
    }
}
