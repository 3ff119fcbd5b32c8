/*
 * Applies emMoveToOption flags to transform changes. MoveTo reparents and restores chosen local
 * values, Reset returns chosen parts to their defaults, and CopyWorld and CopyLocal copy chosen
 * parts from another transform. Each flag is tested on its own with a bit mask, so any combination
 * works, and None changes nothing beyond the reparenting in MoveTo. The _GameObject wrappers call
 * into these methods.
 */
using UnityEngine;

namespace Ixvirex
{
    public static partial class Tools
    {
        public class _Transform
        {
            /// <summary>
            /// 移動到 遊戲物件 底下
            /// </summary>
            /// <param name="_destTrans">目標</param>
            /// <param name="_movedTrans">要移動的</param>
            /// <param name="_keepingOpt">是否保留移動前的變數</param>
            public static void MoveTo(Transform _destTrans, Transform _movedTrans, emMoveToOption _keepingOpt = emMoveToOption.None)
            {
                // Local values are saved before SetParent because SetParent keeps the world pose
                // and rewrites them. Example: a child at local (1, 0, 0) under a parent at the
                // origin, moved under a parent at (10, 0, 0), gets local (-9, 0, 0) with None.
                // With Position it keeps (1, 0, 0) and ends at world (11, 0, 0).
                var posBackup = _movedTrans.localPosition;
                var posRot = _movedTrans.localRotation;
                var posScale = _movedTrans.localScale;
                // A null _destTrans moves the object to the scene root.
                _movedTrans.SetParent(_destTrans);
                if ((_keepingOpt & emMoveToOption.Position) == emMoveToOption.Position)
                {
                    _movedTrans.localPosition = posBackup;
                }
                if ((_keepingOpt & emMoveToOption.Rotation) == emMoveToOption.Rotation)
                {
                    _movedTrans.localRotation = posRot;
                }
                if ((_keepingOpt & emMoveToOption.Scale) == emMoveToOption.Scale)
                {
                    _movedTrans.localScale = posScale;
                }
            }
            /// <summary>
            /// 重設
            /// </summary>
            /// <param name="_trans"></param>
            /// <param name="_modifiedOpt">是否要被重設的選項</param>
            public static void Reset(Transform _trans, emMoveToOption _modifiedOpt = emMoveToOption.PosRotScale)
            {
                // Each part is written only when it differs from its reset value, so an already
                // reset transform is left untouched.
                if ((_modifiedOpt & emMoveToOption.Position) == emMoveToOption.Position && _trans.localPosition != Vector3.zero)
                {
                    _trans.localPosition = Vector3.zero;
                }
                if ((_modifiedOpt & emMoveToOption.Rotation) == emMoveToOption.Rotation && _trans.localRotation != Quaternion.identity)
                {
                    _trans.localRotation = Quaternion.identity;
                }
                if ((_modifiedOpt & emMoveToOption.Scale) == emMoveToOption.Scale && _trans.localScale != Vector3.one)
                {
                    _trans.localScale = Vector3.one;
                }
            }
            /// <summary>
            /// Copy另一個子物件的transform，_changedTrans複製_source
            /// </summary>
            /// <param name="_copyingOpt">是否要想要被複製的位置</param>
            /// <remarks>
            /// 歷程：v0.8 b12 改寫遷移[對象WindBirds.KatanaAiming.PieceBoundList]
            /// 用意：用來重置被旋轉過後，該物件座標無法回復座標原始點問題。
            /// </remarks>
            public static void CopyWorld(Transform _changedTrans, Transform _source, emMoveToOption _copyingOpt = emMoveToOption.PosRotScale)
            {
                // Position and rotation are copied in world space, but scale only as localScale,
                // because world scale is read-only. Under parents of different scale, the two
                // objects therefore end up different sizes.
                if ((_copyingOpt & emMoveToOption.Position) == emMoveToOption.Position)
                {
                    _changedTrans.position = _source.position;
                }
                if ((_copyingOpt & emMoveToOption.Rotation) == emMoveToOption.Rotation)
                {
                    _changedTrans.rotation = _source.rotation;
                }
                if ((_copyingOpt & emMoveToOption.Scale) == emMoveToOption.Scale)
                {
                    _changedTrans.localScale = _source.localScale;
                }

            }
            static public void CopyLocal(Transform _changedTrans, Transform _source, emMoveToOption _copyingOpt = emMoveToOption.PosRotScale)
            {
                // Copies raw local values, so the result matches _source in the world only when
                // both share a parent, or have parents with the same pose.
                if ((_copyingOpt & emMoveToOption.Position) == emMoveToOption.Position)
                {
                    _changedTrans.localPosition = _source.localPosition;
                }
                if ((_copyingOpt & emMoveToOption.Rotation) == emMoveToOption.Rotation)
                {
                    _changedTrans.localRotation = _source.localRotation;
                }
                if ((_copyingOpt & emMoveToOption.Scale) == emMoveToOption.Scale)
                {
                    _changedTrans.localScale = _source.localScale;
                }

            }
        }
    }
}
