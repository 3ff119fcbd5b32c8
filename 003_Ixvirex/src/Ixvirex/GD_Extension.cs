/*
 * Extension methods for GameObject, Transform, CanvasGroup and RectTransform. Most of them forward
 * to the _GameObject and _Transform helpers brought in by the static using. The Optional and
 * DefaultParameterValue attributes give the option parameters a default of None or PosRotScale.
 * The CanvasGroup pair is what UICanvasSwitcher and UnitControlUI use to show or hide panels.
 */
using UnityEngine;
using static Ixvirex.Tools;
using System.Runtime.InteropServices;

namespace Ixvirex
{
    static internal class GD_Extension
    {
        public static void MoveTo(this GameObject _thisGO, GameObject _destinationRoot, [Optional] [DefaultParameterValue(emMoveToOption.None)] emMoveToOption _option)
        {
            // The helper takes the destination root first and the moving object second, the
            // reverse of this method's parameter order; the Transform overload below does the
            // same.
            _GameObject.MoveTo(_destinationRoot, _thisGO, _option);
        }

        public static void ResetTransform(this GameObject _thisGO, [Optional] [DefaultParameterValue(emMoveToOption.PosRotScale)] emMoveToOption _option)
        {
            _GameObject.ResetTransform(_thisGO, _option);
        }

        public static void CopyTransformWorld(this GameObject _thisGO, GameObject _source, [Optional] [DefaultParameterValue(emMoveToOption.PosRotScale)] emMoveToOption _option)
        {
            _GameObject.CopyTransformWorld(_thisGO, _source, _option);
        }

        public static void CopyTransformLocal(this GameObject _thisGO, GameObject _source, [Optional] [DefaultParameterValue(emMoveToOption.PosRotScale)] emMoveToOption _option)
        {
            _GameObject.CopyTransformLocal(_thisGO, _source, _option);
        }

        public static GameObject InstantiateTo(this Object _thisObj, GameObject _destinationRoot)
        {
            return _GameObject.InstantiateTo(_thisObj, _destinationRoot);
        }

        public static T GetComponentWithInactive<T>(this GameObject _targetGO) where T : Component
        {
            return _GameObject.GetComponent<T>(_targetGO, true);
        }

        public static T GetComponentInChildrenWithInactive<T>(this GameObject _targetGO) where T : Component
        {
            return _GameObject.GetComponentInChildren<T>(_targetGO, true);
        }

        /// <summary>
        /// Returns the existing component when there is one, so calling this twice never adds a
        /// second T.
        /// </summary>
        public static T AddMissingComponent<T>(this GameObject _go) where T : Component
        {
            var ret = _go.GetComponent<T>();
            if (ret == null)
            {
                ret = _go.AddComponent<T>();
            }
            return ret;
        }

        public static void SetActiveWithAlpha(this CanvasGroup _thisGroup, bool _active)
        {
            // Visibility is set by alpha 1 or 0 only, and the GameObject stays active. Raycast
            // blocking and interactivity follow the same flag, so a hidden group takes no clicks.
            _thisGroup.alpha = _active ? 1f : 0f;
            _thisGroup.blocksRaycasts = _thisGroup.interactable = _active;
        }

        public static bool IsActvieAndVisible(this CanvasGroup _thisGroup)
        {
            // True only in the exact state that SetActiveWithAlpha(true) produces; a group faded
            // to a partial alpha counts as not visible.
            return _thisGroup.alpha == 1f && _thisGroup.blocksRaycasts && _thisGroup.interactable == true;
        }

        public static void MoveTo(this Transform _thisTrans, Transform _destinationRoot, [Optional] [DefaultParameterValue(emMoveToOption.None)] emMoveToOption _option)
        {
            _Transform.MoveTo(_destinationRoot, _thisTrans, _option);
        }

        public static void ResetTransform(this Transform _thisTrans, [Optional] [DefaultParameterValue(emMoveToOption.PosRotScale)] emMoveToOption _option)
        {
            _Transform.Reset(_thisTrans, _option);
        }

        /// <summary>
        /// SetSizeDelta 也一併Set
        /// </summary>
        /// <param name="_thisTrans"></param>
        public static void ResetRectTransformAll(this RectTransform _thisTrans)
        {
            // Scale one, size delta zero and anchored position zero. Combined with the stretched
            // anchors from ResetAnchorAll, this makes the rect fill its parent exactly.
            _thisTrans.transform.localScale = Vector3.one;
            _thisTrans.sizeDelta = Vector2.zero;
            _thisTrans.anchoredPosition3D = Vector3.zero;
        }

        public static void ResetAnchorAll(this RectTransform _thisTrans)
        {
            // Anchors span the whole parent from corner to corner, and the pivot sits at the
            // centre.
            _thisTrans.anchorMin = new Vector2(0f, 0f);
            _thisTrans.anchorMax = new Vector2(1f, 1f);
            _thisTrans.pivot = new Vector2(0.5f, 0.5f);
        }
    }
}
