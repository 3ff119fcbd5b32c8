// Stand-in for UnityEngine.EventSystems.UIBehaviour (engine not available): the base of the UI
// components, with the lifecycle methods the player loop calls and subclasses override.
namespace UnityEngine.EventSystems
{
    public abstract partial class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnRectTransformDimensionsChange() { }
        protected virtual void OnCanvasGroupChanged() { }
        protected virtual void OnDidApplyAnimationProperties() { }

        public virtual bool IsActive() { return enabled && gameObject.activeInHierarchy; }

        // True once the component was destroyed (Object's == says so).
        public bool IsDestroyed() { return this == null; }
    }
}
