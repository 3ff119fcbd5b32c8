/*
 * References to a panel's transform, canvas and group that WeaponParamInfo animates against its
 * own panel.
 */
namespace Ixvirex.UI.Lobby.Parameter
{
    using System;
    using UnityEngine;

    [Serializable]
    public class ExtraInfoBase
    {
        public RectTransform Transform;
        public Canvas Canvas;
        public CanvasGroup CanvasGroup;
    }
}
