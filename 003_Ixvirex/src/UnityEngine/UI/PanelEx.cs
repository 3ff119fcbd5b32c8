namespace UnityEngine.UI
{
    /// <summary>
    /// Base of the lobby panels and modals: a page on its own Canvas that is shown with arguments
    /// and hidden again. Each panel turns its Canvas on and off (often through a tweener) in its
    /// own Show and Hide, so the base ones only give the hooks.
    /// </summary>
    [RequireComponent(typeof(Canvas))]
    public class PanelEx : MonoBehaviour
    {
        [SerializeField]
        protected Canvas m_Canvas;

        protected virtual void Awake()
        {
            if (m_Canvas == null)
                m_Canvas = GetComponent<Canvas>();
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void Show(params object[] args)
        {
        }

        public virtual void Hide()
        {
        }
    }
}
