/*
 * A sword melee weapon that only reports its melee type and takes everything else from Melee_Base.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>Melee_Sword 구조
    /// </summary> 
    public class Melee_Sword : Melee_Base
    {
        public Melee_Sword(WeaponData _data)
            : base(_data)
        {

        }
        /// <summary>근접 무기 종류
        /// </summary>
        public override MeleeType MeeleType
        {
            get { return MeleeType.Sword; }
        }
    }
}
