using UnityEngine;

namespace Ixvirex
{
	/// <summary>총알 정보 구조
	/// </summary>
	public sealed class BulletInfo
	{
		/// <summary>초기화
		/// </summary>
		public BulletInfo(int _shooterRID, int _serverSn = 0)
		{
			ServerSn = _serverSn;
			ShooterPlayerID = _shooterRID;
		}

		/// <summary>발사체 시리얼 넘버
		/// </summary>
		public int ServerSn { get; private set; }

		public int ShooterPlayerID { get; private set; }
	}
}
