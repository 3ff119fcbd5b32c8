/*
 * A weapon-material variant of the member cell that adds nothing to Members.MemberCell.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Community.Friends.WeaponMaterial
{
    public class WeaponMaterialMemberCell : Members.MemberCell
    {
    }
}
