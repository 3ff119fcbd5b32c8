/*
 * Holds a message name and optional parameters, which the animator controller dispatches when a
 * state starts or ends.
 */
using UnityEngine;

namespace Ixvirex.Role
{
    public class AnimatorStateMsg
    {
        public string Msg { get; set; }

        public object[] Param { get; set; }
    }
}
