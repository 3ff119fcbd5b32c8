/*
 * Dropdown used as a list filter. It is filled from string lists, selected by index and queried by
 * option text. Its options are FilterCellViewData entries that carry an extra selected flag.
 */
namespace Ixvirex.UI.Lobby
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class FilterDropdown : Dropdown {
        public static readonly string FilterAll = "All";

        /// <summary>
        /// 紀錄有無改變
        /// </summary>
        public bool IsChanged = false;

        public string NowSelectOption {
            get {
                // Requires at least one option and an in-range value; it reads the option's text,
                // not the caption.
                return options[value].text;
            }
        }

        ///// <summary>
        ///// 依傳入list生清單，可以為null ; 先清空再新增
        ///// </summary>
        public void SetDropdownContent(List<string> _list) {
            // Old options are always dropped first, so a null or empty list leaves the dropdown
            // empty with value untouched. Null or empty strings are skipped.
            options.Clear();
            if (_list == null || _list.Count == 0) {
                return;
            }
            for (int i = 0; i < _list.Count; i++) {
                if (string.IsNullOrEmpty(_list[i])) {
                    continue;
                }
                options.Add(new FilterCellViewData {
                    text = _list[i],
                    selected = false
                });
            }
            // Clamps a selection that fell past the shrunken list: value 5 with three new options
            // becomes 2, and the caption shows the third entry.
            if (value >= options.Count) {
                value = options.Count - 1;
                SetFilterSelected(value);
            }

        }

        /// <summary>
        /// 藉由傳入的index 選擇內容顯示
        /// </summary>
        /// <param name="_index"></param>
        public void SetFilterSelected(int _index) {
            // Out-of-range indices are ignored; the caption text is written directly as well as
            // value.
            if (_index >= options.Count) {
                return;
            }
            this.value = _index;
            captionText.text = options[_index].text;
        }

        /// <summary>
        /// 初始化並清空dropdown
        /// </summary>
        public void Clear() {
            value = 0;
            options.Clear();
        }

        /// <summary>
        /// 確認此dropdown有沒有含有此option
        /// </summary>
        /// <returns></returns>
        public bool HasOption(string _option) {
            for (int i = 0; i < options.Count; i++) {
                // Exact, case-sensitive match.
                if (options[i].text.Equals(_option)) {
                    return true;
                }
            }
            return false;
        }


    }
    public class FilterCellViewData : Dropdown.OptionData{
        public bool selected = false;
    }
}
