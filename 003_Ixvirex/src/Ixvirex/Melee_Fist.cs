/*
 * A fist melee weapon whose sound plays 0.065 seconds after the call, through a coroutine run on
 * the AttackManager singleton.
 */
using UnityEngine;
using System.Collections;

namespace Ixvirex
{
    /// <summary>Fist 구조
    /// </summary> 
    public class Melee_Fist : Melee_Base
    {
        public Melee_Fist(WeaponData _data)
            : base(_data)
        {

        }
        /// <summary>근접 무기 종류
        /// </summary>
        public override MeleeType MeeleType
        {
            get { return MeleeType.Fist; }
        }

        protected override void PlaySound(Vector3 _pos)
        {
            // The coroutine is hosted by AttackManager, so it stops if that object is disabled or
            // destroyed before the delay ends.
            MonoSingletonBase<AttackManager>.Instance.StartCoroutine(PlaySound_co(_pos));
        }

        IEnumerator PlaySound_co(Vector3 _pos)
        {
            yield return new WaitForSeconds(0.065f);

            // Unlike the shotgun's sound call, this does not check AudioMixerManager.IsExists
            // first.
            AudioMixerManager.Instance.PlaySound(_pos, null, WData.FireSoundName, "sound/gun_sound", "sound", true, false);
        }

    }
}
