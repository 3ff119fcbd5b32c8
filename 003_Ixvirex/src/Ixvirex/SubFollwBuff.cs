/*
 * A serializable pairing of a buff transform with the follow point it uses.
 */
using UnityEngine;
using System;

namespace Ixvirex
{
    [Serializable]
	public class SubFollwBuff
	{
		public Transform BuffTrans;

		public FollowBuff.FollowPt FollowPt;
	}
}
