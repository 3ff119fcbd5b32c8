/*
 * Tutorial counterpart of MonsterCore, with a fixed ID, team and 300 max HP, plus a registration
 * order list and a debuff damage path. SetReferencePoints fills three static collections
 * (transform to RID, RID to instance, and IDList), and Destroy removes this instance from all
 * three and clears static events. Unlike MonsterCore, Respawn and Death change only HP, the alive
 * flag and events; they do not move or hide the model. DebuffDamage applies damage at the body
 * point and then raises Event_DebuffDamage.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Ixvirex
{
    public class TutorialMonsterCore : UnitStatus, ILockableTarget
    {
        /// <summary>
        /// These values are constants; the instance stores no team of its own, and GetTeam returns
        /// -1.
        /// </summary>
        public const string MONSTER_ID = "2";
        public const int TEAM = 2;
        public const float MAX_HP = 300f;

        public static Dictionary<int, TutorialMonsterCore> DataMapping = new Dictionary<int, TutorialMonsterCore>();
        /// <summary>
        /// Holds RIDs in registration order without duplicates, an order that DataMapping does not
        /// keep.
        /// </summary>
        public static List<int> IDList = new List<int>();

        public static event Action<int> Event_Registered;
        public static event Action<int, float, float> Event_ChangeHP;
        public static event Action<int> Event_Respawn;
        public static event Action<int> Event_Death;
        public static event Action<int> Event_ReceiveAskedHelp;
        public static event Action<int, Vector3> Event_UnderAttack;
        public static event Action<int, int, float> Event_DebuffDamage;

        private static Dictionary<Transform, int> mMainTransMapping = new Dictionary<Transform, int>();
        public static int GetRIDByTransform(Transform _trans)
        {
            int rid = 0;
            if (mMainTransMapping.TryGetValue(_trans, out rid))
            {
                return rid;
            }
            return 0;
        }

        public static TutorialMonsterCore GetDataByRID(int _id)
        {
            TutorialMonsterCore result = null;
            if (DataMapping.TryGetValue(_id, out result))
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// Counts only registered monsters that are alive. Example: three registered with one dead
        /// gives 2.
        /// </summary>
        public static int GetRemainCount()
        {
            int count = 0;
            foreach (KeyValuePair<int, TutorialMonsterCore> core in DataMapping)
            {
                if (core.Value.IsAlive)
                {
                    count++;
                }
            }
            return count;
        }

        public static float GetCurrentHPRate(int _id)
        {
            TutorialMonsterCore data = GetDataByRID(_id);
            if (data == null)
            {
                return 0f;
            }
            // Divides by the constant, so 75 HP gives 75 / 300 = 0.25.
            return data.CurrentHP / MAX_HP;
        }

        public static Transform GetTitlePoint(int _id)
        {
            TutorialMonsterCore data = GetDataByRID(_id);
            if (data == null)
            {
                return null;
            }
            return data.mReferencePoints.TitlePoint;
        }

        /// <summary>
        /// The event fires only for a registered target and only after the damage is applied, so
        /// subscribers already see the changed HP.
        /// </summary>
        public static void DebuffDamage(int _fromID, int _toID, float _damage)
        {
            TutorialMonsterCore result = null;
            if (DataMapping.TryGetValue(_toID, out result))
            {
                result.DebuffDamage(_fromID, _damage);

                if (Event_DebuffDamage != null)
                {
                    Event_DebuffDamage.Invoke(_fromID, _toID, _damage);
                }
            }
        }

        public static void Damage(int _fromID, int _toID, float _damage, Vector3 _hitPt)
        {
            TutorialMonsterCore result = null;
            if (DataMapping.TryGetValue(_toID, out result))
            {
                result.Damage(_fromID, _damage, _hitPt);
            }
        }

        public static void Damage(int _fromID, TutorialMonsterCore _toData, float _damage, Vector3 _hitPt)
        {
            _toData.Damage(_fromID, _damage, _hitPt);
        }

        private MonsterReferencePoints mReferencePoints;

        public TutorialMonsterCore(int _ID)
        {
            // HP starts full at construction, but the monster is found through the static lookups
            // only after SetReferencePoints.
            Rid = _ID;
            CurrentHP = MAX_HP;
            mUnitType = emUnitType.Monster;
        }

        public Transform MainTransform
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

        public string ModelName
        {
            get { return MonsterTable.連結物件; }
        }
        public string ModelSkin
        {
            get { return MonsterTable.模型3D外觀; }
        }
        public float CurrentHP
        {
            get;
            private set;
        }

        public Vector3 RespawnPosition
        {
            get;
            private set;
        }

        public Vector3 RespawnedAndMovePosition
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

        public MonsterReferencePoints ReferencePoints
        {
            get { return mReferencePoints; }
        }

        #region ILockableTarget

        public LockTargetType GetTargetType()
        {
            return LockTargetType.TutorialAI;
        }

        public bool IsTargetAlive()
        {
            return IsAlive;
        }

        public int TargetID()
        {
            return Rid;
        }

        /// <summary>
        /// Returns null before SetReferencePoints instead of throwing; TargetBody and TargetHead do
        /// dereference mReferencePoints.
        /// </summary>
        public GameObject TargetGameObj()
        {
            if (MainTransform != null)
            {
                return MainTransform.gameObject;
            }
            return null;
        }

        public Transform TargetBody()
        {
            return mReferencePoints.BodyPoint;
        }

        public Transform TargetHead()
        {
            return mReferencePoints.LookPoint;
        }

        public int GetTeam()
        {
            return -1;
        }

        #endregion

        /// <summary>
        /// Uses the same null-key guard as MonsterCore.Destroy, since MainTransform is set together
        /// with the reference points.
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

            TutorialMonsterCore core = null;
            if (DataMapping.TryGetValue(Rid, out core))
            {
                DataMapping.Remove(Rid);
            }

            IDList.Remove(Rid);

            // The events are static, so clearing them here removes subscribers for every tutorial
            // monster, not just this one; Event_DebuffDamage is not among those cleared.
            Event_Registered = null;
            Event_ChangeHP = null;
            Event_Respawn = null;
            Event_Death = null;
            Event_ReceiveAskedHelp = null;
            Event_UnderAttack = null;
        }

        public void SetReferencePoints(Transform _main, MonsterReferencePoints _referencePoint)
        {
            MainTransform = _main;
            mReferencePoints = _referencePoint;

            Animator = mReferencePoints.GetComponent<Animator>();

            int rid = 0;
            if (!mMainTransMapping.TryGetValue(_main, out rid))
            {
                mMainTransMapping.Add(_main, Rid);
            }

            TutorialMonsterCore core = null;
            if (!DataMapping.TryGetValue(Rid, out core))
            {
                DataMapping.Add(Rid, this);
            }

            if (!IDList.Contains(Rid))
            {
                IDList.Add(Rid);
            }

            if (Event_Registered != null)
            {
                Event_Registered.Invoke(Rid);
            }
        }

        /// <summary>
        /// Stores the spawn pose; Respawn here does not apply it.
        /// </summary>
        public void SetRespawnPosition(Vector3 _startPos, Vector3 _endPos, Vector3 _rotEuler)
        {
            RespawnPosition = _startPos;
            RespawnedAndMovePosition = _endPos;
            RespawnRotation = _rotEuler;
        }

        /// <summary>
        /// Only revives the monster and refills HP to 300; position and model visibility are not
        /// touched.
        /// </summary>
        public void Respawn()
        {
            IsAlive = true;
            CurrentHP = MAX_HP;
            if (Event_Respawn != null)
            {
                Event_Respawn.Invoke(Rid);
            }
        }

        /// <summary>
        /// Marks the monster dead and notifies subscribers; the model stays active.
        /// </summary>
        public void Death()
        {
            IsAlive = false;
            if (Event_Death != null)
            {
                Event_Death.Invoke(Rid);
            }
        }

        public void AskHelp()
        {
            if (Event_ReceiveAskedHelp != null)
            {
                Event_ReceiveAskedHelp.Invoke(Rid);
            }
        }

        /// <summary>
        /// Follows the same flow as MonsterCore.Damage: ignored when dead, UnderAttack raised
        /// before the HP change, the amount added and clamped at 0, then ragdoll and death at 0.
        /// </summary>
        public void Damage(int _fromID, float _damage, Vector3 _hitPoint)
        {
            if (!IsAlive)
            {
                return;
            }

            if (Event_UnderAttack != null)
            {
                Event_UnderAttack.Invoke(Rid, _hitPoint);
            }

            // Example: 300 + (-120) = 180; a positive amount raises HP, and nothing here caps it
            // at MAX_HP.
            CurrentHP += _damage;
            CurrentHP = Mathf.Max(CurrentHP, 0f);

            if (Event_ChangeHP != null)
            {
                Event_ChangeHP.Invoke(Rid, _damage, CurrentHP);
            }

            if (CurrentHP <= 0f)
            {
                mReferencePoints.ApplyRagdoll(_hitPoint, 25f);
                Death();
            }
        }

        public void DebuffDamage(int _fromID, float _damage)
        {
            // Requires reference points, since the hit point is taken from the body point's
            // position.
            Damage(_fromID, _damage, TargetBody().position);
        }
    }
}
