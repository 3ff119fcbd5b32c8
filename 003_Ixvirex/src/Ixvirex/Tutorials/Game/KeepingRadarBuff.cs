/*
 * Puts the buff with BUFF_ID on the local player, as both source and target, while enabled and
 * removes it on disable.
 */
using UnityEngine;

namespace Ixvirex.Tutorials.Game
{
	public class KeepingRadarBuff : MonoBehaviour
	{
		const string BUFF_ID = "55001";

		int mMyID;
	
		void OnEnable()
		{
			mMyID = MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID;
			MonoSingletonBase<BuffManager>.Instance.SetPlayerBuff(mMyID, mMyID, BUFF_ID, 86400);
			
		}

		void OnDisable()
		{
			MonoSingletonBase<BuffManager>.Instance.ClosePlayerEffect(mMyID, mMyID, BUFF_ID);
		}
	}
}
