/*
 * Adds nothing to ZoneSetting, and it also runs in edit mode.
 */
using UnityEngine;

namespace Ixvirex
{
[ExecuteInEditMode]
public class AgainstRSetting : ZoneSetting
{
}
}
