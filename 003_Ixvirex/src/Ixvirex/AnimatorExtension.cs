/*
 * Adds an Animator check for whether a parameter with a given name and type exists; the type
 * defaults to Trigger.
 */
using UnityEngine;


namespace Ixvirex
{
    public static class AnimatorExtension
    {
        public static bool ContainsParam(this Animator _Anim, string _ParamName, AnimatorControllerParameterType _type = AnimatorControllerParameterType.Trigger)
        {
            foreach (AnimatorControllerParameter param in _Anim.parameters)
            {
                // Both name and type must match, so a Bool parameter with the searched name gives
                // false when the search is for a Trigger.
                if (param.name == _ParamName && param.type == _type)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
