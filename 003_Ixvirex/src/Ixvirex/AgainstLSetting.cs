/*
 * An empty ZoneSetting subclass that also runs in edit mode.
 */
using UnityEngine;

namespace Ixvirex
{
[ExecuteInEditMode]
public class AgainstLSetting : ZoneSetting
{

}
}
