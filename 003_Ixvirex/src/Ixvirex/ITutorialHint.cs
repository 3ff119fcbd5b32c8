/*
 * Declares loading a hint RectTransform and then opening or closing that hint.
 */
using UnityEngine;

namespace Ixvirex
{
    public interface ITutorialHint
    {
        void LoadHint(RectTransform _hint);
        void OpenHint();
        void CloseHint();
    }
}
