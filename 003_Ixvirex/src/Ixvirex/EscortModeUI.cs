/*
 * Singleton UI component for escort mode that defines no members of its own.
 */
using Ixvirex.UI.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
    public class EscortModeUI : MonoSingletonBase<EscortModeUI>
    {

    }
}
