/*
 * Holds one shot's data: the shooter ID, start position, direction and weapon slot index. All
 * values are set once in the constructor and are read-only afterwards.
 */
using UnityEngine;

namespace Ixvirex
{
	/// <summary>총기 - 샷 정보
	/// </summary> 
	public sealed class ShotDetail
	{
		public ShotDetail(int _shooterRID, Vector3 _pos, Vector3 _dir, int _weaponIndex)
		{
			ShooterRID = _shooterRID;
			Pos = _pos;
			Dir = _dir;
            WeaponIndex = _weaponIndex;
		}

		public int ShooterRID { get; private set; }

		public Vector3 Pos { get; private set; }

        public Vector3 Dir { get; private set; }
        
        public int WeaponIndex { get; private set; }
	}	
}
