/*
 * Disables role movement but keeps the inherited camera rotation. The role is stopped when the
 * ability is initialised and again when touch state is transferred in. All three role handlers
 * return false without doing anything.
 */
using UnityEngine;

namespace Ixvirex
{
    public class FreezeMovementAbility : BaseAbility
    {
        public override AbilityFactory.AbilityType CurrentType
        {
            get
            {
                return AbilityFactory.AbilityType.FreezeMovement;
            }
        }

        public override void Initial(Ixvirex.Role.IRoleInput _roleInput)
        {
            base.Initial(_roleInput);

            // Requires a non-null role input, because StopRoleMove is called on it directly.
            mRoleInputInterface.StopRoleMove();
        }

        public override void TransferData(AbilityData _data)
        {
            base.TransferData(_data);
            // Relies on the role input stored by Initial, so Initial must run before TransferData.
            mRoleInputInterface.StopRoleMove();
        }

        public override bool OnRoleControlBegin(Vector2 _pos)
        {
            return false;
        }

        public override bool OnRoleControlHandle(Vector2 _pos)
        {
            return false;
        }

        public override bool OnRoleControlEnd(Vector2 _pos)
        {
            return false;
        }
    }
}
