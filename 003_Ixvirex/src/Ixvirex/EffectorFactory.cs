/*
 * Builds the effector that MaterialManager stores for a given effector type.
 */
using UnityEngine;

namespace Ixvirex
{
    public class EffectorFactory
    {
        public static EffectorBase Factory(MaterialManager.eEffectorType _type)
        {
            EffectorBase result = null;

            switch(_type)
            {
            }

            return result;
        }
    }
}
