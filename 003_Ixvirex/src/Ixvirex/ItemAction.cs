/*
 * Actions an item can take; Throw is the only one besides None.
 */
using UnityEngine;

namespace Ixvirex{
	public enum ItemAction{
		None,
		Throw
	}
}
