/*
 * A list entry in the renderer profiler for one GameObject. Set collects every Renderer on the
 * object and its children, records whether each one is enabled, and shows the object's name with
 * the renderer count. A click raises Event_OnClick with this entry. A controller can then call
 * EnableAll, DisableAll, ResetAll or DestroyAll to act on the collected renderers or the root
 * object. Set has to run first, because the other calls read the list and root that it fills.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

namespace Ixvirex.Debugger.Profiler
{
    class RendererUnitUI : MonoBehaviour
    {
        [SerializeField] Text m_Text;
        [SerializeField] Button m_Button;

        /// <summary>
        /// Pairs a renderer with the enabled flag read when the Unit is built, which ResetAll later
        /// restores.
        /// </summary>
        public class Unit
        {
            public Renderer Renderer;
            public bool OriRendererStatus;
            public Unit(Renderer _r)
            {
                Renderer = _r;
                OriRendererStatus = _r.enabled;
            }
        }

        /// <summary>
        /// Starts with an empty handler, so it can be invoked without a null check even when
        /// nothing has subscribed.
        /// </summary>
        public event System.Action<RendererUnitUI> Event_OnClick = _a => { };
        private GameObject mRootGo = null;
        private List<Unit> mList = new List<Unit>();
        public List<Unit> RendererList
        {
            get { return mList; }
        }
        //##################################################
        void Awake()
        {
            m_Button.onClick.AddListener(OnButtonClick);
        }

        void OnDestroy()
        {
            m_Button.onClick.RemoveListener(OnButtonClick);
        }
        //##################################################
        void OnButtonClick()
        {
            Event_OnClick(this);
        }

        public void Set(GameObject _go)
        {
            mRootGo = _go;

            m_Text.text = _go.name;

            // Clearing first means a second call to Set replaces the previous object's renderers
            // instead of adding to them.
            mList.Clear();

            if (_go == null)
                return;

            List<Renderer> listFinalRenderers = new List<Renderer>();

            // [目前直接child]
            Renderer[] rootRenderer = _go.GetComponents<Renderer>();
            if (rootRenderer != null && rootRenderer.Length > 0)
            {
                listFinalRenderers.AddRange(rootRenderer);
            }

            // With true, GetComponentsInChildren also includes inactive children and the object
            // itself, so root renderers appear twice; Distinct in the loop below removes the
            // duplicates.
            Renderer[] foundRenderer = _go.GetComponentsInChildren<Renderer>(true);
            if (foundRenderer != null && foundRenderer.Length > 0)
            {
                listFinalRenderers.AddRange(foundRenderer);
            }

            foreach (Renderer r in listFinalRenderers.Distinct())
            {
                mList.Add(new Unit(r));
            }

            // For example, an object named Car with three renderers shows Car(3). The GameObject
            // of this entry is renamed to the same text, which UnitControlUI later displays.
            m_Text.text += string.Format("({0})", mList.Count);

            name = m_Text.text;
        }

        public void EnableAll()
        {
            for (int i = 0; i < mList.Count; i++)
            {
                Unit unit = mList[i];
                unit.Renderer.enabled = true;
            }
        }

        public void DisableAll()
        {
            for (int i = 0; i < mList.Count; i++)
            {
                Unit unit = mList[i];
                unit.Renderer.enabled = false;
            }
        }

        public void ResetAll()
        {
            for (int i = 0; i < mList.Count; i++)
            {
                Unit unit = mList[i];
                unit.Renderer.enabled = unit.OriRendererStatus;
            }
        }

        public void DestroyAll()
        {
            if (mRootGo != null)
            {
                DebugHelper.LogWarningFormat("destroy {0} !!", mRootGo.name);
                // DestroyImmediate removes the root and its children within this call, not at the
                // end of the frame.
                DestroyImmediate(mRootGo);
            }
        }
    }
}
