/*
 * Checks the bots' geometry helpers on bare GameObjects placed at known positions. AIMath turns a
 * target distance into an upward aim pitch, PlayerIntComparer and PlayerFloatComparer rank player
 * ids by a score, and ZoneModel sorts cover zones by distance and picks a pose from a zone's
 * position or kind. Each fact builds its own objects and reads only the results, so no state
 * passes between facts.
 */
using System.Collections.Generic;
using Ixvirex;
using Ixvirex.AI.Bots;
using Ixvirex.Role;
using UnityEngine;
using Xunit;

namespace Ixvirex.Tests.AI
{
    /// <summary>The bots' aim and target maths: aim pitch, player ranking, cover zones.</summary>
    [Collection("Engine")]
    public class BotAimTests
    {
        [Fact]
        public void AimPitchRisesWithDistanceUpToTheCap()
        {
            // Both transforms stay at the origin with no rotation, so the pitch comes only from
            // the target distance.
            Transform main = new GameObject("bot").transform;
            Transform head = new GameObject("head").transform;

            // Range 10 and cap 20 degrees: 5 units away lifts the aim by 20 * 25 / 100 = 5 degrees.
            Quaternion near = AIMath.GetRotation(main, head, new Vector3(0f, 0f, 5f), 10f, 20f);
            // By the same rule, 30 units would give 20 * 900 / 100 = 180 degrees, and the cap
            // holds it at 20.
            Quaternion far = AIMath.GetRotation(main, head, new Vector3(0f, 0f, 30f), 10f, 20f);

            // Unity reports a negative pitch about x, which tilts the forward axis up, as 360
            // minus the angle: 5 up reads as 355 and 20 up as 340.
            Assert.Equal(355f, near.eulerAngles.x, 2);
            Assert.Equal(340f, far.eulerAngles.x, 2);
        }

        [Fact]
        public void ElevationIsZeroWithoutRangeOnlyBelowIt()
        {
            // A negative first argument gives 0 while 0 gives the full 15, so only values below
            // zero switch the lift off.
            Assert.Equal(0f, AIMath.GetElevationAngle(-1f, 0f, 15f));
            Assert.Equal(15f, AIMath.GetElevationAngle(0f, 0f, 15f));
        }

        [Fact]
        public void PlayersRankByValueAndTiedPlayersAppearOnce()
        {
            var comparer = new PlayerIntComparer();
            // Keys 3 and 5 tie on 10; each appears once, and they keep ascending id order in both
            // directions.
            comparer.DescendingByValues(new Dictionary<int, int> { { 3, 10 }, { 4, 30 }, { 5, 10 }, { 6, 20 } });
            Assert.Equal(new[] { 4, 6, 3, 5 }, comparer.Keys);

            comparer.OrderByValues(new Dictionary<int, int> { { 3, 10 }, { 4, 30 }, { 5, 10 }, { 6, 20 } });
            Assert.Equal(new[] { 3, 5, 6, 4 }, comparer.Keys);
        }

        [Fact]
        public void NearestPlayerComesFirstByDistance()
        {
            var comparer = new PlayerFloatComparer();
            comparer.OrderByValues(new Dictionary<int, float> { { 7, 2.5f }, { 8, 0.5f }, { 9, 1f } });
            // Ascending values put the smallest distance first, player 8 at 0.5.
            Assert.Equal(new[] { 8, 9, 7 }, comparer.Keys);
        }

        [Fact]
        public void ZonesSortByDistanceFromTheBot()
        {
            Transform bot = new GameObject("bot").transform;
            // Measured from the bot at the origin, these zones lie 9, 1 and 4 units away, and they
            // are listed out of order.
            GameObject far = Zone("far", new Vector3(0f, 0f, 9f));
            GameObject near = Zone("near", new Vector3(1f, 0f, 0f));
            GameObject mid = Zone("mid", new Vector3(0f, 0f, -4f));

            var list = new List<GameObject> { far, near, mid };
            // Keys of the result hold the zone objects themselves in sorted order; the same input
            // list serves both calls.
            Assert.Equal(new[] { near, mid, far }, ZoneModel.SortZonesByDistance(list, bot, ZoneModel.SortType.Ascending).Keys);
            Assert.Equal(new[] { far, mid, near }, ZoneModel.SortZonesByDistance(list, bot, ZoneModel.SortType.Descending).Keys);
        }

        [Fact]
        public void CrouchPoseFollowsTheSideOfTheCover()
        {
            Transform bot = new GameObject("bot").transform;
            // The bot at the origin faces +z, so x = 2 lies to its right and x = -2 to its left,
            // with equal y and z.
            GameObject right = Zone("right", new Vector3(2f, 0f, 1f));
            GameObject left = Zone("left", new Vector3(-2f, 0f, 1f));

            Assert.Equal(RolePose.CrouchR, ZoneModel.GetRolePose(right.transform, bot));
            Assert.Equal(RolePose.CrouchL, ZoneModel.GetRolePose(left.transform, bot));
            // With no zone at all the bot stands.
            Assert.Equal(RolePose.Stand, ZoneModel.GetRolePose(null, bot));
        }

        [Fact]
        public void AgainstZoneLeansOutOnItsShootingSide()
        {
            var wall = new GameObject("wall");
            wall.AddComponent<BoxCollider>();
            // Unlike the crouch zones, this pose does not come from an offset: wall and bot both
            // sit at the origin, and the AgainstZone set up by Init gives AgainstL.
            wall.AddComponent<AgainstZone>().Init();

            Assert.Equal(RolePose.AgainstL, ZoneModel.GetRolePose(wall.transform, new GameObject("bot").transform));
        }

        /// <summary>
        /// Makes a named cover object at a world position, carrying a CrouchZone so that ZoneModel
        /// gives crouch poses for it.
        /// </summary>
        private static GameObject Zone(string name, Vector3 position)
        {
            var zone = new GameObject(name);
            zone.transform.position = position;
            zone.AddComponent<CrouchZone>();
            return zone;
        }
    }
}
