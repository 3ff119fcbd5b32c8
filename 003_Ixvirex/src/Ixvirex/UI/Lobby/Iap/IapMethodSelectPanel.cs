/*
 * Panel that lists payment methods in a three-column EnhancedScroller and reports the chosen one
 * when it hides. Show takes method codes from args[0], replaces carrier codes with group codes on
 * qualifying SIMs, removes duplicates, sorts them by a fixed priority and reloads the scroller,
 * with the panel acting as its delegate. A click turns a group code back into the carrier code for
 * the current SIM, stores it and hides. Hide raises PanelHidden with that code, or -1 if nothing
 * was chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Iap
{
    [AddComponentMenu("GunsRush/UI/Lobby/Iap/IapMethodSelectPanel")]
    public class IapMethodSelectPanel : PanelEx, IEnhancedScrollerDelegate
    {
        /// <summary>
        /// Listed codes sort as -999999 plus 0 to 16, ahead of unlisted codes, which sort by their
        /// own value; for example 46 comes after 83 (-999983).
        /// </summary>
        private const int BILLING_FIRST_ORDER_VALUE = -999999; // 定義GetComparsion的排序值

        public event UnityAction<int> PanelHidden;

        [SerializeField]
        private CanvasGroup m_CanvasGroup;

        [SerializeField]
        private EnhancedScroller m_EnhancedScroller;

        [SerializeField]
        private IapMethodCell m_CellPrefab;

        /// <summary>
        /// The final sorted list the scroller reads; each row shows three consecutive entries.
        /// </summary>
        private List<int> mMethods = new List<int>();

        private int mSelectedMethod;

        protected override void Awake()
        {
            // The delegate is set in Awake so it is in place before Show reloads data.
            m_EnhancedScroller.Delegate = this;
        }

        private void CellButton_OnClick(int method)
        {
            // For example -201 on SIM 46692 becomes 141. Any code still negative is stored as -1,
            // the same value as no choice. CheckMethod can throw for an unknown SIM code.
            method = this.CheckMethod(method);
            this.mSelectedMethod = method < 0 ? -1 : method;
            this.Hide();
        }

        public override void Show(params object[] args)
        {
            try
            {
                // A vertical normalized position of 1 is the top of the ScrollRect, so each Show
                // starts at the first row.
                m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1.0f;

                // args[0] must be an IEnumerable<int>; a missing or wrong argument throws, and the
                // catch detaches Hide from GlobalBack and logs.
                var methods = (IEnumerable<int>)args[0];

                var newMethods = new List<int>(methods);

                // 遠傳先 模糊排列 - 模糊排列-從最上面開始，追加便利付款方式，新增免費選項。
                if (IapHelper.UseGroupButton())
                {
                    // Iterates the original sequence while editing the copy, so removals do not
                    // disturb enumeration. For [52,96,97] each carrier code adds -200 and removes
                    // itself, giving [52,-200,-200].
                    foreach (var method in methods)
                    {
                        var group = IapHelper.GetGroup(method);

                        // less than zero -> 模糊搜尋
                        if (group < 0)
                        {
                            newMethods.Add(group);
                            newMethods.Remove(method);
                        }
                    }
                }

                // Distinct keeps one copy of each group code, then the sort puts known codes
                // first; [52,-200,-200] becomes [52,-200].
                newMethods = newMethods.Distinct().ToList();

                // 手動排序
                newMethods.Sort(CompareBillingMethods);

                this.mMethods.Clear();
                this.mMethods.AddRange(newMethods);

                this.m_EnhancedScroller.ReloadData();

                this.m_Canvas.enabled = true;
                this.m_CanvasGroup.alpha = 1;

                // Resetting the selection means hiding without a click reports -1.
                this.mSelectedMethod = -1;
            }
            catch (Exception exception)
            {
                GlobalBack.RemoveListener(this.Hide);
                DebugHelper.LogException(exception);
            }
        }

        public override void Hide()
        {
            // The canvas is disabled and the selection reported only after base.Hide runs.
            base.Hide();

            this.m_Canvas.enabled = false;
            this.m_CanvasGroup.alpha = 0;

            if (this.PanelHidden != null)
            {
                this.PanelHidden(this.mSelectedMethod);
            }
        }

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            // Rows are the method count divided by three, rounded up; 7 methods give 3 rows.
            return this.mMethods.Count / 3 + (this.mMethods.Count%3 == 0 ? 0 : 1);
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            return 240;
        }

        /// <summary>
        /// Row n covers entries 3n to 3n+2, and a missing entry becomes 0 so its slot hides. With 7
        /// methods, row 2 gets the seventh code and two zeros.
        /// </summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            var cell = scroller.GetCellView(this.m_CellPrefab) as IapMethodCell;

            dataIndex *= 3;
            var left = dataIndex < this.mMethods.Count ? this.mMethods[dataIndex] : 0;
            dataIndex++;
            var center = dataIndex < this.mMethods.Count ? this.mMethods[dataIndex] : 0;
            dataIndex++;
            var right = dataIndex < this.mMethods.Count ? this.mMethods[dataIndex] : 0;

            cell.UpdateData(left, center, right);

            return cell;
        }

        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller,
            EnhancedScrollerCellView prefab)
        {
            // The click handler is attached once when the scroller creates a cell, and recycled
            // cells keep it.
            var cell = Instantiate(prefab).GetComponent<IapMethodCell>();
            cell.CellClicked += this.CellButton_OnClick;
            return cell;
        }

        /// <summary>
        /// Only the two group codes are translated, using the current SIM code; other codes pass
        /// through. A SIM outside the four known codes throws.
        /// </summary>
        private int CheckMethod(int _method)
        {
            switch (_method)
            {
                case -200:
                {
                    var info = Platform.getDeviceOperator();
                    var simCode = info["SimCode"];
                    switch (simCode)
                    {
                        case "46601": // 遠傳 Far EasTone
                            return 98; // 遠傳手機付費
                        case "46692": // 中華電信 ChungHwa Telecom
                            return 96; // 中華電信手機付費
                        case "46697": // 台灣大哥大 Taiwan Mobile.
                            return 97; // 台灣大哥大手機付費
                        case "46689": // 台灣之星 TStar
                            return 50; // 台灣之星手機付費
                        default:
                            throw new Exception("沒有對應的simCode:" + simCode);
                    }
                }

                case -201:
                {
                    var info = Platform.getDeviceOperator();
                    var simCode = info["SimCode"];

                    switch (simCode)
                    {
                        case "46601": // 遠傳 Far EasTone
                            return 99; // 遠傳便利付
                        case "46692": // 中華電信 ChungHwa Telecom
                            return 141; // 中華電信便利付
                        case "46697": // 台灣大哥大 Taiwan Mobile.
                            return 89; // 台灣大哥大便利付
                        case "46689": // 台灣之星 TStar
                            return 104; // 台灣之星便利付
                        default:
                            throw new Exception("沒有對應的simCode:" + simCode);
                    }
                }
            }

            return _method;
        }

        /// <summary>
        /// Sorts by priority value rather than by raw code, so the list order follows the table in
        /// HackBillingOrderValue.
        /// </summary>
        private static int CompareBillingMethods(int a, int b)
        {
            a = HackBillingOrderValue(a);
            b = HackBillingOrderValue(b);

            return a.CompareTo(b);
        }

        /// <summary>
        /// For example 77 gives -999999 and sorts first, 104 gives -999986, and an unlisted 46
        /// keeps 46.
        /// </summary>
        private static int HackBillingOrderValue(int b)
        {
            var a = BILLING_FIRST_ORDER_VALUE;

            switch (b)
            {
                case 77: // Credit Card（MyCard）
                    return a;
                case 58: // GASH
                    return a + 1;
                case 52: // Credit Card
                    return a + 2;
                case 54: // Google Play
                    return a + 3;

                case -200: // 手機付費
                    return a + 4;

                case -201: // 便利付款
                    return a + 5;

                case 98: // 遠傳手機付費
                case 57: // 遠傳手機付費
                    return a + 6;
                case 96: // 中華電信手機付費
                    return a + 7;
                case 97: // 台灣大哥大手機付費
                    return a + 8;
                case 50: // 台灣之星手機付費
                    return a + 9;

                case 99: // 遠傳便利付
                    return a + 10;
                case 141: // 中華電信便利付
                    return a + 11;
                case 89: // 台灣大哥大便利付
                    return a + 12;
                case 104: // 台灣之星便利付
                    return a + 13;

                case 82: // SMS
                    return a + 14;
                case 106: // 免費MyCard
                    return a + 15;
                case 83: // 支付寶
                    return a + 16;
                default:
                    return b;
            }
        }
    }
}
