/*
 * Monster poses Stand, Wall_L, Wall_R and Crouch, numbered 0 to 3.
 */
namespace Ixvirex
{
    public enum MonsterPoseType
    {
        Stand,
        Wall_L,
        Wall_R,
        Crouch
    }
}
