/*
 * Declares a Unity component with no fields or behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Ixvirex
{
  public class GameOptionUI : MonoBehaviour
  {
  } 
}
