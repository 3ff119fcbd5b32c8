/*
 * Repulse variants; NormalRepulse is 0 and is the default AddForce argument in IUnitStatus.
 */
namespace Ixvirex{
    public enum RepulseType{
        NormalRepulse,
        CanFireRepulse
    }
}
