/*
 * Follow buff that visually links itself to the player who sent it. Begin looks up the sender's
 * CharacterOperator, shows the linker effect and spawns one line trail unit whose TargetStatus is
 * the sender's own status. Each Update pins the linker effect to the sender's chosen body point
 * and aims the line from the sender's LinkPt to this buff. Both are hidden while the buff is not
 * visible, and End despawns the line.
 */
using System.Collections.Generic;
using UnityEngine;
using CharacterStatus = Ixvirex.CharacterStatus;

namespace Ixvirex
{
    public class LinkedBuff : FollowBuff
    {
        /// <summary>
        /// Extra effect that UpdateLinkerEffectPos keeps on the sender's body point.
        /// </summary>
        [SerializeField] SubFollwBuff m_LinkerEffect;

        [SerializeField] LineTrailBuff.LineTrailBuffData m_LineTrailBuffData;

        CharacterOperator mLinkSenderOp;

        BuffPlugInUnit mLineTrail;

        protected override void Update()
        {
            base.Update();

            UpdateLinkerEffectPos();
            UpdateLineTrail();
        }

        void UpdateLinkerEffectPos()
        {
            if (m_LinkerEffect == null ||
                m_LinkerEffect.BuffTrans == null ||
                mLinkSenderOp == null ||
                mLinkSenderOp.EffectPt == null)
                return;

            // When hidden, the linker is moved to the fixed position (0, -200, 0) instead of being
            // deactivated, so the active state set in Begin is kept.
            if (IsVisibled)
            {
                Transform followTrans = GetRoleEffectTrans(m_LinkerEffect.FollowPt, mLinkSenderOp);

                m_LinkerEffect.BuffTrans.position = followTrans.position;
                m_LinkerEffect.BuffTrans.rotation = followTrans.rotation;
            }
            else
            {
                m_LinkerEffect.BuffTrans.position = new Vector3(0f, -200f, 0f);
            }
        }

        void UpdateLineTrail()
        {
            if (IsVisibled && mLineTrail != null)
            {
                // TargetStatus holds the sender's status, set in CreateLineTrail, so the line runs
                // from the sender to this buff.
                CharacterStatus.PlayerStatus target = mLineTrail.TargetStatus as CharacterStatus.PlayerStatus;
                if (target != null && target.CharacterOper != null)
                {
                    // A dead or unsynced sender hides the line without despawning it, so the line
                    // can reappear later.
                    if (target.IsAlive && target.Frame.IsSync)
                    {
                        Vector3 senderPos = GetRoleEffectTrans(m_LineTrailBuffData.LinkPt, target.CharacterOper).position;
                        Vector3 receiverPos = transform.position;

                        mLineTrail.gameObject.SetActive(true);
                        mLineTrail.Exec(senderPos, receiverPos);
                    }
                    else
                    {
                        mLineTrail.gameObject.SetActive(false);
                    }
                }
            }
            // Hide Line Renderer List
            else
            {
                // A hidden buff hides its line until it is visible again.
                if (mLineTrail != null)
                    mLineTrail.gameObject.SetActive(false);
            }
        }

        public override void Begin()
        {
            base.Begin();

            // A null operator makes UpdateLinkerEffectPos skip its placement.
            mLinkSenderOp = CharacterStatus.Instance.GetPlayerOperator(Sender);

            SetLinkEffectVisible(true);
            CreateLineTrail();
        }

        public override void End(RecycleCallBack _callback)
        {
            base.End(_callback);

            // Remove LineTrail if exist
            RecycleLineTrail();
        }

        void CreateLineTrail()
        {
            // Stays null when CharacterStatus is missing or the sender has no entry; the line is
            // still spawned, but Update then never aims it.
            CharacterStatus.PlayerStatus status = null;
            if (CharacterStatus.IsExists)
            {
                CharacterStatus.Instance.Table.TryGetValue(Sender, out status);
            }

            // Any existing line is despawned first, so repeated Begin calls keep a single line.
            if (mLineTrail != null)
                RecycleLineTrail();

            if (SpawnManager.IsExists && !string.IsNullOrEmpty(m_LineTrailBuffData.LineTrailResName))
            {
                SpawnUnit unit = SpawnManager.Instance.SpawnUnit("effect/other_effect",
                                                                 m_LineTrailBuffData.LineTrailResName,
                                                                 Vector3.zero,
                                                                 Quaternion.identity,
                                                                 null,
                                                                 30f);

                mLineTrail = unit as BuffPlugInUnit;
                if (mLineTrail != null)
                {
                    mLineTrail.TargetStatus = status;
                    // Parented to the buff at zero local offset with identity rotation.
                    mLineTrail.transform.parent = transform;
                    mLineTrail.transform.localPosition = Vector3.zero;
                    mLineTrail.transform.localRotation = Quaternion.identity;
                }
            }
        }

        void RecycleLineTrail()
        {
            if (mLineTrail != null)
            {
                // The field is cleared after Despawn so that later updates and recycles skip it.
                mLineTrail.Despawn();
                mLineTrail = null;
            }
        }

        void SetLinkEffectVisible(bool _visible)
        {
            if (m_LinkerEffect != null && m_LinkerEffect.BuffTrans != null)
            {
                m_LinkerEffect.BuffTrans.gameObject.SetActive(_visible);
            }
        }
    }
}
