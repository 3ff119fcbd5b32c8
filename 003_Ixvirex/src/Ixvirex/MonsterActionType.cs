/*
 * Monster action kinds: idle, move, attack and reload, numbered 0 to 3.
 */
namespace Ixvirex
{
    
    public enum MonsterActionType{
		Idle,
		Move,
		Attack,
		Reload,
	}
}
