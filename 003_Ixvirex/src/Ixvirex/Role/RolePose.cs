/*
 * Role poses: Stand and Hold, then left and right variants of Against and Crouch.
 */
namespace Ixvirex.Role {
    public enum RolePose {
        Stand,
        Hold,
        AgainstL,
        AgainstR,
        CrouchL,
        CrouchR,
    }
}
