/*
 * Holds one member row's state, shared between the list panel and its cells, and defines the order
 * the rows are listed in.
 */
using System;

namespace Ixvirex.UI.Lobby.Members
{
    public class MemberCellData
    {
        public Data_Character character;
        public RoleData role;
        public bool selected;
        public bool IsSkinUpdated;
        public bool IsWeaponUpdated;
        public string RoleName;
        public bool IsLock;
        public bool IsChosen;

        /// <summary>
        /// Comparer for List.Sort: nulls go last, rows with a role come before rows without, and
        /// rows that both have roles ascend by Detail.排序, so 2 sorts before 5.
        /// </summary>
        static public int Sort(MemberCellData a, MemberCellData b)
        {
            if (a == null)
            {
                return b == null ? 0 : 1;
            }
            if (b == null)
            {
                return -1;
            }

            if (a.role != null)
            {
                return b.role != null ? CompareRoleId(a, b) : -1;
            }

            return b.role != null ? 1 : CompareRoleId(a, b);
        }

        static private int CompareRoleId(MemberCellData a, MemberCellData b)
        {
            int result = 0;
            // Any exception here, such as a null role or Detail, leaves result at 0, so the pair
            // ties.
            try
            {
                result = a.role.Detail.排序.CompareTo(b.role.Detail.排序);
            }
            catch(Exception)
            {
            }
            return result;
        }
    }
}
