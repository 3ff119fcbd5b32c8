/*
 * Holds the runtime state of one monster: identity, team, HP, respawn pose and reference
 * transforms. Static registries map both RID and main transform back to that state. A monster
 * becomes findable through the static lookups only after SetReferencePoints, which also raises
 * Event_Registered, and Destroy removes it from both registries. Damage, Death, Respawn and
 * AskHelp report through static events that carry the RID, so every subscriber hears about every
 * monster and has to filter by RID.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Ixvirex
{
    public class MonsterCore : UnitStatus, ILockableTarget
    {
        /// <summary>
        /// Keyed by RID; filled by SetReferencePoints and emptied by Destroy.
        /// </summary>
        public static Dictionary<int, MonsterCore> DataMapping = new Dictionary<int, MonsterCore>();

        public static event Action<int> Event_Registered;
        public static event Action<int, float, float> Event_ChangeHP;
        public static event Action<int> Event_Respawn;
        public static event Action<int> Event_Death;
        public static event Action<int> Event_ReceiveAskedHelp;
        public static event Action<int, Vector3> Event_UnderAttack;

        /// <summary>
        /// Maps a monster's main transform to its RID, so code that holds only a transform can find
        /// the monster.
        /// </summary>
        private static Dictionary<Transform, int> mMainTransMapping = new Dictionary<Transform, int>();
        public static int GetRIDByTransform(Transform _trans)
        {
            // An unregistered transform yields 0.
            int rid = 0;
            if (mMainTransMapping.TryGetValue(_trans, out rid))
            {
                return rid;
            }
            return 0;
        }

        public static MonsterCore GetDataByRID(int _id)
        {
            MonsterCore result = null;
            if (DataMapping.TryGetValue(_id, out result))
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// An unknown ID counts as not a teammate.
        /// </summary>
        public static bool IsTeammate(int _id, int _team)
        {
            MonsterCore data = GetDataByRID(_id);
            if (data == null)
            {
                return false;
            }
            return data.Team == _team;
        }

        public static float GetCurrentHPRate(int _id)
        {
            MonsterCore data = GetDataByRID(_id);
            if (data == null)
            {
                return 0f;
            }
            // Example: 150 HP out of 300 gives 0.5; an unknown ID gives 0.
            return data.CurrentHP / data.MaxHP;
        }

        public static Transform GetTitlePoint(int _id)
        {
            MonsterCore data = GetDataByRID(_id);
            if (data == null)
            {
                return null;
            }
            // Requires SetReferencePoints to have run, because mReferencePoints is null until
            // then.
            return data.mReferencePoints.TitlePoint;
        }

        /// <summary>
        /// Damage aimed at an unregistered ID is ignored silently.
        /// </summary>
        public static void Damage(int _fromID, int _toID, float _damage, Vector3 _hitPt)
        {
            MonsterCore result = null;
            if (DataMapping.TryGetValue(_toID, out result))
            {
                result.Damage(_fromID, _damage, _hitPt);
            }
        }

        /// <summary>
        /// Unlike the ID overload, this does no lookup, so the target must be non-null.
        /// </summary>
        public static void Damage(int _fromID, MonsterCore _toData, float _damage, Vector3 _hitPt)
        {
            _toData.Damage(_fromID, _damage, _hitPt);
        }

        private MonsterReferencePoints mReferencePoints;

        public MonsterCore(int _RID, string _monsterID, int _team)
        {
            RID = _RID;
            MonsterID = _monsterID;
            Team = _team;
            mUnitType = emUnitType.Monster;
        }

        public int RID
        {
            get;
            private set;
        }
        public string MonsterID
        {
            get;
            private set;
        }
        public Transform MainTransform
        {
            get;
            private set;
        }
        public Transform HeadTransform
        {
            get;
            private set;
        }
        public Transform BodyTransform
        {
            get;
            private set;
        }
        public Transform ShootPoint
        {
            get { return mReferencePoints.ShootPoint; }
        }
        public Transform LookPoint
        {
            get { return mReferencePoints.LookPoint; }
        }

        public Data_Monster MonsterTable
        {
            get;
            private set;
        }
        public Data_Monster_Skill SkillTable
        {
            get;
            private set;
        }

        public float MaxHP
        {
            get;
            private set;
        }
        public float CurrentHP
        {
            get;
            private set;
        }
        public float MagSpeed
        {
            get;
            private set;
        }

        public Vector3 RespawnPosition
        {
            get;
            private set;
        }
        public Vector3 RespawnRotation
        {
            get;
            private set;
        }

        public Animator Animator
        {
            get;
            private set;
        }
        public CapsuleCollider Collider
        {
            get;
            private set;
        }

        #region ILockableTarget

        public LockTargetType GetTargetType()
        {
            return LockTargetType.MonsterAI;
        }

        public bool IsTargetAlive()
        {
            return IsAlive;
        }

        public int TargetID()
        {
            return RID;
        }

        public GameObject TargetGameObj()
        {
            // Requires SetReferencePoints first, since MainTransform is null until then.
            return MainTransform.gameObject;
        }

        public Transform TargetBody()
        {
            return BodyTransform;
        }

        public Transform TargetHead()
        {
            return HeadTransform;
        }

        /// <summary>
        /// Returns -1 here rather than the Team property.
        /// </summary>
        public int GetTeam()
        {
            return -1;
        }

        #endregion

        /// <summary>
        /// MainTransform is assigned in the same call as the reference points, so this check keeps
        /// a null key out of the dictionary lookup, which would throw.
        /// </summary>
        public void Destroy()
        {
            if (mReferencePoints != null)
            {
                int rid = 0;
                if (mMainTransMapping.TryGetValue(MainTransform, out rid))
                {
                    mMainTransMapping.Remove(MainTransform);
                }
            }

            MonsterCore core = null;
            if (DataMapping.TryGetValue(RID, out core))
            {
                DataMapping.Remove(RID);
            }
        }

        public void SetTables(Data_Monster _monsterTable, Data_Monster_Skill _skillTable)
        {
            MonsterTable = _monsterTable;
            SkillTable = _skillTable;
        }

        /// <summary>
        /// Must run before any member that reads the reference points or MainTransform.
        /// HeadTransform is taken from LookPoint.
        /// </summary>
        public void SetReferencePoints(Transform _main, MonsterReferencePoints _referencePoint)
        {
            MainTransform = _main;
            HeadTransform = _referencePoint.LookPoint;
            BodyTransform = _referencePoint.BodyPoint;
            mReferencePoints = _referencePoint;

            Collider = _main.GetComponent<CapsuleCollider>();
            Animator = mReferencePoints.GetComponent<Animator>();

            // Only the first registration of a transform or RID is kept; a repeat call does not
            // replace the stored entries but still raises Event_Registered.
            int rid = 0;
            if (!mMainTransMapping.TryGetValue(_main, out rid))
            {
                mMainTransMapping.Add(_main, RID);
            }

            MonsterCore core = null;
            if (!DataMapping.TryGetValue(RID, out core))
            {
                DataMapping.Add(RID, this);
            }

            if (Event_Registered != null)
            {
                Event_Registered.Invoke(RID);
            }
        }

        public void SetRespawnPosition(Vector3 _spawnPos, Vector3 _rotEuler)
        {
            RespawnPosition = _spawnPos;
            RespawnRotation = _rotEuler;
        }

        /// <summary>
        /// Also refills current HP, so calling it mid-fight heals the monster to full.
        /// </summary>
        public void SetMaxHP(float _maxHP)
        {
            MaxHP = _maxHP;
            CurrentHP = _maxHP;
        }

        /// <summary>
        /// Restores full HP, resets position and rotation to the stored respawn pose, and
        /// reactivates the model that Death hid.
        /// </summary>
        public void Respawn()
        {
            IsAlive = true;
            CurrentHP = MaxHP;
            MainTransform.position = RespawnPosition;
            MainTransform.localEulerAngles = RespawnRotation;
            mReferencePoints.gameObject.SetActive(true);
            if (Event_Respawn != null)
            {
                Event_Respawn.Invoke(RID);
            }
        }

        public void Death()
        {
            IsAlive = false;
            mReferencePoints.gameObject.SetActive(false);
            if (Event_Death != null)
            {
                Event_Death.Invoke(RID);
            }
        }

        public void AskHelp()
        {
            if (Event_ReceiveAskedHelp != null)
            {
                Event_ReceiveAskedHelp.Invoke(RID);
            }
        }

        /// <summary>
        /// Dead monsters ignore damage. Event_UnderAttack fires before HP changes, including on the
        /// killing hit.
        /// </summary>
        public void Damage(int _fromID, float _damage, Vector3 _hitPoint)
        {
            if (!IsAlive)
            {
                return;
            }

            if (Event_UnderAttack != null)
            {
                Event_UnderAttack.Invoke(RID, _hitPoint);
            }

            // The amount is added, so a negative value lowers HP. Example: 20 + (-50) = -30, which
            // is clamped to 0 and then triggers death.
            CurrentHP += _damage;
            CurrentHP = Mathf.Max(CurrentHP, 0f);

            if (Event_ChangeHP != null)
            {
                // Subscribers receive the raw amount and the new HP, not the previous HP.
                Event_ChangeHP.Invoke(RID, _damage, CurrentHP);
            }

            if (CurrentHP <= 0f)
            {
                // The ragdoll is launched from the live pose with a fixed force of 25 before Death
                // hides the model.
                mReferencePoints.ApplyRagdoll(_hitPoint, 25f);
                Death();
            }
        }
    }
}
