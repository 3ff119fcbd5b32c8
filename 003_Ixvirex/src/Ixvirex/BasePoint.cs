/*
 * Runs one team's destructible base point. Init takes the point's record ID, maximum HP and
 * starting HP from a `BasePointData.PointData` passed as the third argument. It lowers the point's
 * model by the radius and tints it blue or red depending on whether the local player is on the
 * point's team. Damage and SetHP store the remaining HP and push the HP fraction to
 * `DeathMatchUI`. At zero or below, the model plays its broken state, the camera shakes and a
 * sound plays. Reset restores full HP. Init must run before Damage or Reset, because only Init
 * sets the animator they use.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// World/BasePointManager/OccupyPoint
    /// </summary>
    public class BasePoint : ModePoint
    {
        #region 非公開成員
        /// <summary>
        /// Set in the Inspector and exposed through HP. The live health that SetHP and Damage
        /// change is `mNowHP`, not this field.
        /// </summary>
        [SerializeField]
        float m_HP = 1000;
        /// <summary>
        /// Init moves the model down by this many units.
        /// </summary>
        [SerializeField]
        float m_Radius = 3;
        [SerializeField]
        int m_Team = 1;

        /// <summary>
        /// Taken from `pointData.rid`. `BasePointManager.GetPointByRID` matches on it, and it stays
        /// 0 when Init gets no point data.
        /// </summary>
        int mRID;

        /// <summary>
        /// Keeps the default of 1000 until Init replaces it with `pointData.maxHP`. It is the
        /// divisor for the HP fraction in SetHP.
        /// </summary>
        float mMaxHP = 1000;
        float mNowHP = 1000;

        GameObject mPointModel;
        Animator mPointAnim;

        /// <summary>
        /// Hashed once, so the animator calls below do not hash the parameter name each time.
        /// </summary>
        int mBrokenAnimID = Animator.StringToHash("Broken");
        string mOnDamageMsg = string.Empty;
        string mDamageSound = "K0034b";
        string mBrokenSound = "K0024b";
        #endregion

        #region 共用屬性
        public float HP
        {
            get { return m_HP; }
        }

        public float Radius
        {
            get { return m_Radius; }
        }

        public int Team
        {
            get { return m_Team; }
        }

        public int RID
        {
            get { return mRID; }
        }

        public float MaxHP
        {
            get { return mMaxHP; }
        }

        public float NowHP
        {
            get { return mNowHP; }
        }
        #endregion

        #region ModePoint 實作
        public override void Init(params object[] args)
        {
            // `PointManager.LoadPointAsset` forwards its own args, so `args[0]` is the point ID,
            // `args[1]` the asset name and `args[2]` this data. With fewer than three arguments,
            // no error is logged and the default HP values stay.
            if (args.Length > 2)
            {
                var pointData = args[2] as BasePointData.PointData;

                if (pointData != null)
                {
                    mRID = pointData.rid;
                    mMaxHP = pointData.maxHP;
                    SetHP(pointData.hp);
                }
                else
                {
                    DebugHelper.LogErrorFormat("BasePoint初始化沒有參數, point id: {0}", ID);
                }
            }

            mOnDamageMsg = Localization.Get("死鬥模式/提示4");

            // The model is the object under the first child. Example: with a radius of 3, a model
            // at y = 5 ends up at y = 2.
            Transform model = transform.GetChild(0);
            if (model != null)
            {
                Vector3 pos = model.transform.position;
                pos.y = pos.y - m_Radius;
                model.transform.position = pos;

                mPointModel = model.gameObject;
                mPointAnim = mPointModel.GetComponent<Animator>();
                SetPointColor();
            }
            else
            {
                LoggerBase<Willy>.ErrorFormat("沒有基地點模型, id: {0}", ID);
            }
        }
        #endregion

        #region 私有函式
        void SetPointColor()
        {
            if (mPointModel == null)
            {
                return;
            }

            try
            {
                // Tints the second material of the model's first child's renderer. Any missing
                // child, renderer or material throws, and the catch below logs it.
                Material m = mPointModel.transform.GetChild(0).GetComponent<Renderer>().materials[1];

                // The own team is read from `CharacterStatus` here, whereas Damage reads it from
                // `ClientData.Instance.GameRoom`.
                if (CharacterStatus.Instance.GetMineTeam() == m_Team)
                {
                    m.SetColor("_TintColor", new Color32(0, 55, 255, 255));
                }
                else
                {
                    m.SetColor("_TintColor", new Color32(145, 0, 0, 255));
                }
            }
            catch
            {
                DebugHelper.LogErrorFormat("設定BasePoint顏色失敗, ID {0}", ID);
            }
        }
        #endregion

        #region 共用函式
        /// <summary>
        /// The argument is an absolute HP value. Example: 250 HP with a maximum of 1000 sends 0.25
        /// to the UI for `m_Team`. A maximum of 0 gives an infinite or NaN fraction under float
        /// division rather than throwing.
        /// </summary>
        public void SetHP(float _hp)
        {
            mNowHP = _hp;

            if (DeathMatchUI.IsExists)
            {
                float per = mNowHP / mMaxHP;

                DeathMatchUI.Instance.SetBasepointHP(m_Team, per);
            }
        }

        /// <summary>
        /// `_hpLeft` is the HP remaining after the hit, not the damage dealt. The warning message
        /// and hit sound play only when the point belongs to the local player's team, while the HP
        /// update and break effects happen for either team.
        /// </summary>
        public void Damage(float _hpLeft)
        {
            bool isMine = ClientData.Instance.GameRoom.GetMineTeam() == m_Team;

            if (isMine)
            {
                if (DeathMatchUI.IsExists)
                {
                    DeathMatchUI.Instance.ShowMessage(mOnDamageMsg);
                }

                if (AudioMixerManager.IsExists)
                {
                    AudioMixerManager.Instance.PlaySound(this.transform.position, null, mDamageSound, "sound/skill_sound", "sound", true);
                }
            }

            SetHP(_hpLeft);
            // Uses `<=`, so negative HP also counts as broken. Every call at or below zero sets
            // the broken state again and replays the shake and the sound.
            if (mNowHP <= 0)
            {
                mPointAnim.SetBool(mBrokenAnimID, true);

                if (CameraControlManager.IsExists)
                {
                    CameraControlManager.Instance.ShakeCamera(1f, 0.1f);
                }

                if (AudioMixerManager.IsExists)
                {
                    AudioMixerManager.Instance.PlaySound(this.transform.position, null, mBrokenSound, "sound/skill_sound", "sound", true);
                }
            }
        }

        /// <summary>
        /// Restores full HP, which also refreshes the UI, and clears the broken state so the model
        /// leaves its broken animation.
        /// </summary>
        public void Reset()
        {
            SetHP(mMaxHP);
            mPointAnim.SetBool(mBrokenAnimID, false);
        }
        #endregion
    }
}
