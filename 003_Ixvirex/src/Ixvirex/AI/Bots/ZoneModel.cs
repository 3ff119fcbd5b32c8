/*
 * Gathers cover zones for bots, orders them by distance from a target, and picks the pose a bot
 * takes at a zone. Against zones are cached in a static list the first time any are found; crouch
 * zones are read again on each GetZones call. The cache and the list of maps already reported stay
 * in statics until ClearCache empties both. GetRolePose chooses the pose from the zone's tag: a
 * shoot side for against zones, and for crouch zones which side of the role the zone lies on.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Ixvirex.Role;
using System;

namespace Ixvirex.AI.Bots
{
    public class ZoneModel
    {
        public enum SortType { Ascending = 0, Descending = 1 }

        private static List<GameObject> mCachedAgainstZones = new List<GameObject>();

        /// <summary>
        /// Maps that have already had a crouch-zone failure reported, so each map is reported only
        /// once until ClearCache.
        /// </summary>
        private static List<string> mExceptionMapList = new List<string>();

        private static string CurrentMap
        {
            get
            {
                // With no game room the map name is empty.
                return (ClientData.Instance.GameRoom == null) ? string.Empty : ClientData.Instance.GameRoom.Map;
            }
        }

        public static void ClearCache()
        {
            mCachedAgainstZones.Clear();
            mExceptionMapList.Clear();
        }

        public static List<GameObject> GetZones()
        {
            string map = CurrentMap;
            List<GameObject> result = new List<GameObject>();
            // The cached zones are copied into a new list, so adding crouch zones never grows the
            // cache.
            result.AddRange(GetAgainstZones());
            foreach (var zone in ZoneManager.Instance.CrouchList)
            {
                // If reading a zone's gameObject throws, the zone is left out and the current map
                // is reported once.
                try
                {
                    result.Add(zone.gameObject);
                }
                catch
                {
                    if (!mExceptionMapList.Contains(map))
                    {
                        mExceptionMapList.Add(map);
                        FabricReport.RecordCustomException("CrouchZoneNotFound", map, string.Empty);
                    }
                }
            }
            return result;
        }

        private static List<GameObject> GetAgainstZones()
        {
            // The cache fills only once; if every AgainstList entry was null, the count stays 0
            // and the list is scanned again, and logged again, on the next call.
            if (mCachedAgainstZones.Count > 0) { return mCachedAgainstZones; }
            foreach (var zone in ZoneManager.Instance.AgainstList)
            {
                if (zone != null)
                {
                    mCachedAgainstZones.Add(zone.gameObject);
                }
                else
                {
                    FabricReport.SetKeyValue("AgainstZoneNotFound", CurrentMap);
                }
            }
            return mCachedAgainstZones;
        }

        public static Dictionary<GameObject, float> SortZonesByDistance(List<GameObject> _list, Transform _target, SortType _sortType)
        {
            Dictionary<GameObject, float> dict = new Dictionary<GameObject, float>();
            for (int i = 0; i < _list.Count; ++i)
            {
                GameObject go = _list[i];
                // Squared distance keeps the same order as true distance without a square root, so
                // a zone 3 units away is stored as 9.
                float dist = (_target.position - go.transform.position).sqrMagnitude;
                // The same GameObject appearing twice in the list makes Add throw.
                dict.Add(go, dist);
            }

            switch (_sortType)
            {
                // Any value other than Descending sorts nearest first.
                default: // by default
                case SortType.Ascending:
                    return dict.OrderBy(c => c.Value).ToDictionary(c => c.Key, c => c.Value);
                case SortType.Descending:
                    return dict.OrderByDescending(c => c.Value).ToDictionary(c => c.Key, c => c.Value);
            }
        }


        /// <summary>
        /// 取得角色姿勢
        /// </summary>
        public static RolePose GetRolePose(Transform _zoneObj, Transform _roleTrans)
        {
            if (_zoneObj == null) { return RolePose.Stand; }

            // Only the exact tag "AgainstZone" is treated as against cover; every other tag is
            // handled as a crouch zone.
            switch (_zoneObj.tag)
            {
                case "AgainstZone":
                    AgainstZone against = _zoneObj.GetComponent<AgainstZone>();
                    if(against == null) { return RolePose.Stand; }
                        return ((against.ShootSide == AgainstZone.eShootSide.Left)? RolePose.AgainstL : RolePose.AgainstR);
                default:
                    CrouchZone crouch = _zoneObj.GetComponent<CrouchZone>();
                    // A crouch zone with no CrouchZone component or with Durability 0 gives Stand.
                    if(crouch == null || crouch.Durability == 0) { return RolePose.Stand; }
                        return (IsRightSide(_zoneObj.transform.position, _roleTrans) ? RolePose.CrouchR : RolePose.CrouchL);
            }
        }

        /// <summary>
        /// 是否在角色的右手邊
        /// </summary>
        private static bool IsRightSide(Vector3 _zonePt, Transform _roleTrans)
        {
            if (_roleTrans == null) { return false; }
            // For a role at the origin facing (0,0,1) and a zone at (1,0,0), the cross product is
            // (0,1,0), so y > 0 means right; with no role transform the result is false, which
            // gives CrouchL.
            return Vector3.Cross(_roleTrans.forward, _zonePt - _roleTrans.position).y > 0;
        }
    }
}
