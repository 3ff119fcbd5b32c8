/*
 * Declares a weapon's data and fire state, press and release input, shots, and its
 * activation-to-release lifecycle.
 */
using UnityEngine;

namespace Ixvirex{
	public interface IWeapon{

		WeaponData WData{get;}
		bool CanFire { get; }
		bool IsReloading { get; }
		WeaponType WeaponType{get;}
		void FirePressed();
		void FireReleased();
		void Shot(ShotDetail shotDetail);
		void Activate();
		void Update();
		void Deactivate();
		void Reset();
		void Release();
	}
}
