/*
 * Debug panel that lists scene objects as a tree of RendererUnitUI rows cloned from a sample row.
 * Scan destroys the rows from the previous scan, then creates a row for each active root object in
 * sibling order. It recurses into children down to the depth shown by the level counter. With the
 * hide-empty toggle on, a row whose RendererList is empty is hidden and its children are skipped.
 * Clicking a row passes it to the unit control view.
 */
#define ENABLE_DEBUG_LOG

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace Ixvirex.Debugger.Profiler
{
    class DebugRenderProfiler : FunctionUIBase
    {
        public override string Title { get { return "效能測試"; } }

        [SerializeField]
        Buttons m_Buttons;
        [SerializeField]
        Texts m_Texts;
        [SerializeField]
        Toggles m_Toggles;

        [SerializeField]
        RendererUnitUI m_UnitSample;

        [SerializeField]
        UnitControlUI m_UnitControl;

        [System.Serializable]
        class Buttons
        {
            public Button Scan;
            public Button IncreaseLevel;
            public Button DecreaseLevel;
        }
        [System.Serializable]
        class Texts
        {
            public Text ScanLevel;
        }
        [System.Serializable]
        class Toggles
        {
            public Toggle HideEmpty;
        }

        /// <summary>
        /// Scan depth below the root rows. Each button press changes it by one with no bound, and
        /// any value below 1 shows only root rows.
        /// </summary>
        int mLevel = 0;

        /// <summary>
        /// Every row made by the last scan, including hidden ones, so the next scan can destroy
        /// them all.
        /// </summary>
        List<RendererUnitUI> mList = new List<RendererUnitUI>();

        private void Awake()
        {
            m_Buttons.Scan.onClick.AddListener(OnScanClick);
            m_Buttons.IncreaseLevel.onClick.AddListener(OnIncrease);
            m_Buttons.DecreaseLevel.onClick.AddListener(OnDecrease);

            RefreshLevel();
        }
        private void OnDestroy()
        {
            m_Buttons.Scan.onClick.RemoveListener(OnScanClick);
            m_Buttons.IncreaseLevel.onClick.RemoveListener(OnIncrease);
            m_Buttons.DecreaseLevel.onClick.RemoveListener(OnDecrease);
        }

        void OnIncrease()
        {
            this.mLevel++;
            RefreshLevel();
        }
        void OnDecrease()
        {
            this.mLevel--;
            RefreshLevel();
        }
        void RefreshLevel()
        {
            m_Texts.ScanLevel.text = mLevel.ToString();
        }

        void OnScanClick()
        {
            foreach (RendererUnitUI unit in mList)
            {
                Destroy(unit.gameObject);
            }
            mList.Clear();

            GameObject[] roots = FindObjectsOfType<GameObject>();
            // FindObjectsOfType returns only active objects; keeping those without a parent and
            // ordering by sibling index follows their order at the top of the hierarchy.
            IOrderedEnumerable<GameObject> ordered = roots.Where(g => g.transform.parent == null).OrderBy(g => g.transform.GetSiblingIndex());
            foreach (GameObject root in ordered)
            {
                // Root rows are created under the sample row's parent, so they share its
                // container.
                RendererUnitUI ui = CreateUnit(root, m_UnitSample.transform.parent.gameObject);

                if (m_Toggles.HideEmpty.isOn && ui.RendererList.Count <= 0)
                {
                    ui.gameObject.SetActive(false);
                    continue;
                }

                // Child rows are parented to this root's row object, which nests the UI the same
                // way as the scanned hierarchy.
                ScanSub(mLevel, root, ui.gameObject);
            }
        }
        /// <summary>
        /// Creates a row under _unitParentGo for each direct child of _scanedRoot, then recurses
        /// with one level less. With mLevel 2 the scan covers roots, children and grandchildren;
        /// with 0 it covers roots only.
        /// </summary>
        void ScanSub(int _remainLevel, GameObject _scanedRoot, GameObject _unitParentGo)
        {
            if (_remainLevel < 1)
                return;

            foreach (Transform tf in _scanedRoot.transform)
            {
                RendererUnitUI unit = CreateUnit(tf.gameObject, _unitParentGo);
                if(m_Toggles.HideEmpty.isOn && unit.RendererList.Count <= 0)
                {
                    unit.gameObject.SetActive(false);
                    continue;
                }
                ScanSub(_remainLevel - 1, tf.gameObject, unit.gameObject);
            }
        }

        RendererUnitUI CreateUnit(GameObject _scanedRoot, GameObject _unitParentGo)
        {
            // The clone is placed under the given parent and activated, whatever active state it
            // copied from the sample.
            RendererUnitUI ui = m_UnitSample.gameObject.InstantiateTo(_unitParentGo).GetComponent<RendererUnitUI>();
            ui.gameObject.SetActive(true);
            ui.Set(_scanedRoot);
            // Each row reports clicks to OnUnitClick and is recorded in mList so the next scan
            // destroys it.
            ui.Event_OnClick += OnUnitClick;

            mList.Add(ui);
            return ui;
        }


        void OnUnitClick(RendererUnitUI _unit)
        {
            m_UnitControl.Show(_unit);
        }
    }
}
