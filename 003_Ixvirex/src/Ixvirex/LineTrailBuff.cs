/*
 * Follow buff that draws a line trail effect from the buff to each living target. Begin picks the
 * targets once. In tutorial mode these are all living TutorialMonsterCore units; otherwise they
 * are enemy players, and only when the buff's owner is the local player. A coroutine then spawns
 * one line unit per target, one per frame. Update aims each line at its target every frame and
 * hides lines whose target is dead, unsynced or on the owner's team, or hides all of them while
 * the buff is hidden. End stops any pending creation and despawns every line.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ixvirex;
using UnityEngine;

namespace Ixvirex
{
    public class LineTrailBuff : FollowBuff
    {
        [Serializable]
        public class LineTrailBuffData
        {
            /// <summary>
            /// Body point each line ends at; for tutorial monsters it is mapped through
            /// GetMonsterEffectPt.
            /// </summary>
            public FollowPt LinkPt = FollowPt.Chest;

            /// <summary>
            /// Asset name spawned for each line; when it is empty, no lines are created.
            /// </summary>
            public string LineTrailResName = string.Empty;
        }

        [SerializeField] LineTrailBuffData mLineTrailBuffData;

        /// <summary>
        /// One line per target, in the same order as the list passed to CreateLineTrail.
        /// </summary>
        BuffPlugInUnit[] mLineTrailPlugInList;

        bool mIsTutorial;

        Coroutine mCreateLineCo;

        // Record Buff Owner Team
        int mOwnerTeam;

        protected override void Awake()
        {
            // The game mode is read once here, so a buff keeps the targeting mode it was created
            // under.
            mIsTutorial = global::ClientData.Instance.GameRoom.GameMode == GameMode.Tutorial;
        }

        protected override void Update()
        {
            base.Update();

            // No Line Renderer List
            if (mLineTrailPlugInList == null)
                return;

            // Tutorial mode
            if (mIsTutorial)
            {
                for (int i = 0; i < mLineTrailPlugInList.Length; i++)
                {
                    // Null slots are skipped: either the coroutine has not spawned them yet, or
                    // the spawn did not return a BuffPlugInUnit.
                    if (mLineTrailPlugInList[i] == null)
                        continue;

                    TutorialMonsterCore unit = mLineTrailPlugInList[i].TargetStatus as TutorialMonsterCore;
                    if (unit != null)
                    {
                        if (unit.IsAlive)
                        {
                            Vector3 senderPos = transform.position;
                            // The line runs from the buff's own position to the monster point
                            // chosen by LinkPt.
                            Vector3 receiverPos = GetMonsterEffectPt(unit.ReferencePoints);

                            mLineTrailPlugInList[i].gameObject.SetActive(true);
                            mLineTrailPlugInList[i].Exec(senderPos, receiverPos);
                        }
                        else
                        {
                            mLineTrailPlugInList[i].gameObject.SetActive(false);
                        }
                    }
                }
            }

            // Normal mode
            else
            {
                // Line Renderer List exist
                // Check target status we need if available
                // Buff is visible
                if (IsVisibled)
                {
                    for (int i = 0; i < mLineTrailPlugInList.Length; i++)
                    {
                        if (mLineTrailPlugInList[i] == null)
                            continue;

                        CharacterStatus.PlayerStatus unit = mLineTrailPlugInList[i].TargetStatus as CharacterStatus.PlayerStatus;
                        if (unit != null && unit.CharacterOper != null)
                        {
                            // The team is checked each frame against the team recorded in
                            // NormalCreateLine, so a target on the owner's team loses its line.
                            if (unit.IsAlive && unit.Frame.IsSync && unit.Team != mOwnerTeam)
                            {
                                Vector3 senderPos = transform.position;
                                Vector3 receiverPos = GetRoleEffectTrans(mLineTrailBuffData.LinkPt, unit.CharacterOper).position;

                                mLineTrailPlugInList[i].gameObject.SetActive(true);
                                mLineTrailPlugInList[i].Exec(senderPos, receiverPos);
                            }
                            else
                            {
                                mLineTrailPlugInList[i].gameObject.SetActive(false);
                            }
                        }
                    }
                }
                // Hide Line Renderer List
                else
                {
                    // Hidden buffs hide all lines until they are visible again.
                    for (int i = 0; i < mLineTrailPlugInList.Length; i++)
                    {
                        if (mLineTrailPlugInList[i] != null)
                            mLineTrailPlugInList[i].gameObject.SetActive(false);
                    }
                }
            }
        }

        public override void Begin()
        {
            base.Begin();

            // A restart cancels any half-finished creation before building a new set.
            if (mCreateLineCo != null)
            {
                StopCoroutine(mCreateLineCo);
                mCreateLineCo = null;
            }

            if (mIsTutorial)
                TutorialCreateLine();
            else
                NormalCreateLine();
        }

        void TutorialCreateLine()
        {
            // The target set is fixed here, so monsters that appear later get no line until Begin
            // runs again.
            var statusArray = TutorialMonsterCore.DataMapping.Values.Where(unit => unit.IsAlive).ToArray();
            int count = statusArray.Length;

            if (count < 1)
            {
                RecycleAllLineTrail();
                return;
            }

            List<UnitStatus> statusList = new List<UnitStatus>();
            foreach (TutorialMonsterCore unit in statusArray)
            {
                statusList.Add(unit);
            }

            // Create Line Renderers
            mCreateLineCo = StartCoroutine(CreateLineTrail(statusList));
        }

        void NormalCreateLine()
        {
            // Only the local owner's buff draws lines; in any other case existing lines are
            // removed.
            if (!CharacterStatus.IsExists || !CharacterStatus.IsMe(Owner))
            {
                RecycleAllLineTrail();
                return;
            }

            mOwnerTeam = CharacterStatus.Instance.GetPlayerTeam(Owner);

            var charTable = CharacterStatus.Instance.Table;
            // Targets exclude the owner and must be alive, on another team, have a CharacterOper
            // and be frame-synced, which are the same tests Update applies.
            var statusArray = charTable.Where(unit =>
                    unit.Key != Owner &&
                    unit.Value != null && unit.Value.IsAlive &&
                    unit.Value.Team != mOwnerTeam &&
                    unit.Value.CharacterOper != null &&
                    unit.Value.Frame.IsSync).ToArray();
            int count = statusArray.Length;

            // No any target status
            if (count < 1)
            {
                RecycleAllLineTrail();
                return;
            }

            List<UnitStatus> statusList = new List<UnitStatus>();
            foreach (var unit in statusArray)
            {
                statusList.Add(unit.Value);
            }

            // Create Line Renderers
            mCreateLineCo = StartCoroutine(CreateLineTrail(statusList));
        }

        /// <summary>
        /// The base End runs first, then creation is stopped and the lines are despawned, even if
        /// the coroutine has not finished.
        /// </summary>
        public override void End(RecycleCallBack _callback)
        {
            base.End(_callback);

            // Remove line trail create coroutine
            if (mCreateLineCo != null)
            {
                StopCoroutine(mCreateLineCo);
                mCreateLineCo = null;
            }

            RecycleAllLineTrail();
        }

        IEnumerator CreateLineTrail(List<UnitStatus> _statusList)
        {
            int count = _statusList.Count;

            if (string.IsNullOrEmpty(mLineTrailBuffData.LineTrailResName))
                yield break;

            if (mLineTrailPlugInList != null)
                RecycleAllLineTrail();

            // The array is allocated before spawning, so Update can already walk it while later
            // slots are still null.
            mLineTrailPlugInList = new BuffPlugInUnit[count];
            if (BuffManager.IsExists)
            {
                for (int Indx = 0; Indx < mLineTrailPlugInList.Length; Indx++)
                {
                    mLineTrailPlugInList[Indx] =
                        SpawnManager.Instance.SpawnUnit("effect/other_effect",
                                                        mLineTrailBuffData.LineTrailResName,
                                                        Vector3.zero,
                                                        Quaternion.identity,
                                                        null,
                                                        30f) as BuffPlugInUnit;

                    if (mLineTrailPlugInList[Indx] != null)
                    {
                        // The target is matched by index, and each line is parented to the buff at
                        // zero local offset so it moves with the buff.
                        mLineTrailPlugInList[Indx].TargetStatus = _statusList[Indx];
                        mLineTrailPlugInList[Indx].transform.parent = transform;
                        mLineTrailPlugInList[Indx].transform.localPosition = Vector3.zero;
                        mLineTrailPlugInList[Indx].transform.localRotation = Quaternion.identity;
                    }

                    // Spawning is spread out at one line per frame.
                    yield return null;
                }
            }

            // Cleared on completion so that Begin and End know no creation is pending.
            mCreateLineCo = null;
        }

        void RecycleAllLineTrail()
        {
            // Lines are despawned only while BuffManager exists; otherwise the array is left
            // untouched.
            if (BuffManager.IsExists)
            {
                if (mLineTrailPlugInList != null)
                {
                    for (int Indx = 0; Indx < mLineTrailPlugInList.Length; Indx++)
                    {
                        if (mLineTrailPlugInList[Indx] != null)
                        {
                            mLineTrailPlugInList[Indx].Despawn();
                            mLineTrailPlugInList[Indx] = null;
                        }
                    }

                    mLineTrailPlugInList = null;
                }
            }
        }

        Vector3 GetMonsterEffectPt(MonsterReferencePoints _ref)
        {
            if (_ref == null)
                return Vector3.zero;

            // Root, Chest and EffectLight01 all use the monster's BoneRoot, and Head uses its
            // LookPoint. Any other point, or a missing reference, gives the world origin.
            switch (mLineTrailBuffData.LinkPt)
            {
                case FollowPt.Root:
                case FollowPt.Chest:
                case FollowPt.EffectLight01:
                    return _ref.BoneRoot.position;
                case FollowPt.Head:
                    return _ref.LookPoint.position; 
                default:
                    return Vector3.zero;
            }
        }
    }
}
