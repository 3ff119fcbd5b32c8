// Stand-in for UnityEngine.EventSystems.EventSystem and BaseRaycaster (engine not available): keeps
// the current selection, the current input module (run once a frame) and the raycasters.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public partial class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

        [SerializeField] private bool m_sendNavigationEvents = true;
        [SerializeField] private int m_DragThreshold = 5;

        private GameObject m_CurrentSelected;
        private BaseInputModule m_CurrentInputModule;

        public static EventSystem current
        {
            get { return s_EventSystems.Count > 0 ? s_EventSystems[0] : null; }
            set
            {
                // A value not yet in the list is inserted at the front anyway, unlike Unity, which
                // only moves an event system that is already registered.
                s_EventSystems.Remove(value);
                if (value != null) s_EventSystems.Insert(0, value);
            }
        }

        public bool sendNavigationEvents { get { return m_sendNavigationEvents; } set { m_sendNavigationEvents = value; } }
        public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }
        public BaseInputModule currentInputModule { get { return m_CurrentInputModule; } }
        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }
        public bool alreadySelecting { get; private set; }

        // Deselects the old object and selects the new one, sending deselect/select to each.
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting || selected == m_CurrentSelected)
                return;
            alreadySelecting = true;
            ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
            m_CurrentSelected = selected;
            ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            alreadySelecting = false;
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        // Collects the hits of every active raycaster, nearest first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var r in BaseRaycaster.s_Raycasters.ToArray())
            {
                if (r != null && r.IsActive())
                    r.Raycast(eventData, raycastResults);
            }
            // Only sortOrderPriority (higher first) and then distance decide the order. Unity also
            // compares camera depth, renderOrderPriority, sorting layer and order, depth and
            // index, so equal-priority hits that are equally far may come out in another order
            // here.
            raycastResults.Sort((a, b) =>
            {
                int pa = a.module.sortOrderPriority, pb = b.module.sortOrderPriority;
                return pa != pb ? pb.CompareTo(pa) : a.distance.CompareTo(b.distance);
            });
        }

        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(PointerInputModule.kMouseLeftId); }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return m_CurrentInputModule != null && m_CurrentInputModule.IsPointerOverGameObject(pointerId);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_EventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            if (m_CurrentInputModule != null)
            {
                m_CurrentInputModule.DeactivateModule();
                m_CurrentInputModule = null;
            }
            s_EventSystems.Remove(this);
            base.OnDisable();
        }

        // Runs the first input module on this object that wants to be active.
        protected virtual void Update()
        {
            if (current != this)
                return;
            // Modules after the one that is processed get no UpdateModule call this frame, unlike
            // Unity, which ticks every module before choosing one.
            foreach (var module in GetComponents<BaseInputModule>())
            {
                module.UpdateModule();
                if (!module.IsActive() || !module.IsModuleSupported() || !module.ShouldActivateModule())
                    continue;
                if (m_CurrentInputModule != module)
                {
                    if (m_CurrentInputModule != null) m_CurrentInputModule.DeactivateModule();
                    m_CurrentInputModule = module;
                    module.ActivateModule();
                }
                module.Process();
                return;
            }
        }
    }

    public abstract partial class BaseRaycaster : UIBehaviour
    {
        internal static readonly List<BaseRaycaster> s_Raycasters = new List<BaseRaycaster>();

        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
        public abstract Camera eventCamera { get; }
        public virtual int sortOrderPriority { get { return int.MinValue; } }
        public virtual int renderOrderPriority { get { return int.MinValue; } }

        protected override void OnEnable() { base.OnEnable(); s_Raycasters.Add(this); }
        protected override void OnDisable() { s_Raycasters.Remove(this); base.OnDisable(); }
    }
}
