/*
 * Covers the screen with a loading overlay for as long as this component exists. Awake shows the
 * canvas fully opaque, blocks input, starts the "play" section of the animation and clears the
 * text; OnDestroy stops the animation and undoes each of those settings.
 */
namespace Ixvirex
{
    using UnityEngine;
    using UnityEngine.UI;

    public sealed class SceneLoadingModal : MonoBehaviour
    {
        [SerializeField]
        private Canvas m_Canvas = default;
        [SerializeField]
        private CanvasGroup m_CanvasGroup = default;
        [SerializeField]
        private UltraAnim m_LoadingAnim = default;
        [SerializeField]
        private Text m_LoadingText = default;

        private void Awake()
        {
            this.m_Canvas.enabled = true;
            this.m_CanvasGroup.alpha = 1f;
            this.m_CanvasGroup.blocksRaycasts = true;
            this.m_LoadingAnim.PlaySection("play", -1);
            this.m_LoadingText.text = string.Empty;
        }
        
        private void OnDestroy()
        {
            this.m_LoadingAnim.Stop();
            // This destroys only the animation component, not its GameObject, before the canvas is
            // hidden.
            GameObject.Destroy(this.m_LoadingAnim);
            
            this.m_Canvas.enabled = false;
            this.m_CanvasGroup.blocksRaycasts = false;
            this.m_CanvasGroup.alpha = 0f;
        }
    }
}
