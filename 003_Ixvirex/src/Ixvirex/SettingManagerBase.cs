/*
 * Base class for scene setting managers. WorldRoot runs each manager's Init_co in turn, and Inited
 * reports when setup is done.
 */
using UnityEngine;
using System.Collections;

namespace Ixvirex
{
    public abstract class SettingManagerBase : MonoBehaviour
    {
        public abstract void CollectSetting(GameObject _worldRoot);
        public abstract IEnumerator Init_co();

        // inited stage
        abstract public bool Inited{ get;}
    }
}
