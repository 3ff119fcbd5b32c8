/*
 * Empty MonoBehaviour component with no fields, methods or behaviour.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Ixvirex.Game
{
    public class InGameCustomizeUISettings : MonoBehaviour
    {

    }
}
