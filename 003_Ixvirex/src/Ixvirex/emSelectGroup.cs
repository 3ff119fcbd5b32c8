/*
 * Target selection groups: Ally, Enemy or Both, numbered 0 to 2.
 */
namespace Ixvirex
{
    public enum emSelectGroup
    {
        Ally,
        Enemy,
        Both,
    }
}
