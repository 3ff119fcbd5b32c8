/*
 * Keeps the two sides' match scores and draws them as sprite digits. The team mapping decides
 * which side is "mine": team 1 reads index 0 as its own score, and any other team reads index 1.
 * In Single mode, the score changes from role-death events. In other modes, callers push values
 * through SetScore. In Occupy mode, SetScore also fires a one-off effect each time a side's score
 * passes a new hundred-point step, up to 400. Awake must run before any score access, because it
 * creates the IntCode pair.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// 遊戲勝負積分介面
    /// </summary>
    public class GameScoreUI : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_StageInfoRoot;

        [SerializeField]
        private UnityEngine.UI.ImageEx[] m_BGs;

        [SerializeField]
        private List<UnityEngine.UI.Image> m_StageScoreAlly;

        [SerializeField]
        private List<UnityEngine.UI.Image> m_StageScoreEnemy;

        [SerializeField]
        private MiniSpriteSheet m_SpriteSheet;

        /// <summary>
        /// Index 0 is drawn with m_StageScoreAlly and index 1 with m_StageScoreEnemy. Both entries
        /// start at zero in Awake.
        /// </summary>
        private IntCode[] mScores; //雙方分數

        /// <summary>
        /// Holds the highest hundred-point step already announced for each side. It is created only
        /// in Occupy mode, and SetScore reads it only in that mode.
        /// </summary>
        private int[] counterForOccupy;

        /// <summary>
        /// 我方陣營
        /// </summary>
        private int mMyTeam
        {
            get
            {
                RoomData room = ClientData.Instance.GameRoom;
                int rid = room.Rid;

                //單機沒有陣營
                if (room.LoadingRoleTable == null)
                {
                    return 1;
                }

                LoadingRoleData roleData;
                if (room.LoadingRoleTable.TryGetValue(rid, out roleData))
                {
                    return roleData.Team;
                }

                DebugHelper.LogErrorFormat("LoadingRoleData 查無本人資料 : {0}", rid);
                return 1;
            }
        }

        //提供給其他元件使用的屬性
        public int MyTeamScore
        {
            get
            {
                // Team 1 owns index 0. Every other team number, 2 included, owns index 1, and
                // FoeScore mirrors this mapping.
                int _team = (mMyTeam == 1) ? 0 : 1;
                return mScores[_team].Value;
            }
        }

        public int FoeScore
        {
            get
            {
                int _team = (mMyTeam == 1) ? 1 : 0;
                return mScores[_team].Value;
            }
        }

        private void Awake()
        {
            mScores = new IntCode[2];
            mScores[0] = new IntCode(0);
            mScores[1] = new IntCode(0);

            int mineTeam = ClientData.Instance.GameRoom.GetMineTeam();

            // Team 1 shows bg_up1 then bg_up2. Team 2 swaps the two sprites and mirrors both
            // horizontally. Any other value keeps the sprites set in the inspector.
            switch (mineTeam)
            {
                case 1:
                    m_BGs[0].sprite = m_SpriteSheet.GetSprite("bg_up1");
                    m_BGs[1].sprite = m_SpriteSheet.GetSprite("bg_up2");
                    break;
                case 2:
                    m_BGs[0].sprite = m_SpriteSheet.GetSprite("bg_up2");
                    m_BGs[1].sprite = m_SpriteSheet.GetSprite("bg_up1");
                    m_BGs[0].flipType = UnityEngine.UI.ImageEx.FlipType.Horizontal;
                    m_BGs[1].flipType = UnityEngine.UI.ImageEx.FlipType.Horizontal;
                    break;
                default:
                    break;
            }
            ModeSetting();
        }

        private void ModeSetting()
        {
            switch (ClientData.Instance.GameRoom.GameMode)
            {
                case GameMode.Single:
                    // Only Single mode listens for deaths. OnDestroy removes the handler in every
                    // mode, and removing a handler that was never added has no effect.
                    CharacterStatus.Event_RoleAliveChanged += OnRoleAliveChanged;
                    break;
                case GameMode.Occupy:
                    counterForOccupy = new int[] { 0, 0 };
                    break;
                default:
                    break;
            }
        }

        private void OnDestroy()
        {
            CharacterStatus.Event_RoleAliveChanged -= OnRoleAliveChanged;
        }

        public void ResetData()
        {
            mScores[0].Value = 0;
            mScores[1].Value = 0;
        }

        public void HideScore()
        {
            m_StageInfoRoot.SetActive(false);
        }

        public void SetScore(int _index, int _score, bool _keepZero = true)
        {
            if(_index >= mScores.Length)
            {
                return;
            }

            // The value is stored before the UI checks, so MyTeamScore and FoeScore stay correct
            // even when no UIManager exists.
            mScores[_index].Value = _score;

            if (MonoSingletonBase<UIManager>.Instance == null)
            {
                return;
            }

            List<UnityEngine.UI.Image> Score;

            switch (_index)
            {
                case 0:
                    Score = m_StageScoreAlly;
                    break;
                case 1:
                    Score = m_StageScoreEnemy;
                    break;
                default:
                    return;
            }

            MonoSingletonBase<UIManager>.Instance.SetSpriteInt(_score, Score, _keepZero);

            if (ClientData.Instance.GameRoom.GameMode == GameMode.Occupy)
            {
                // For example, a score of 250 gives step 2. If that side had announced step 1, the
                // counter becomes 2 and ScoreEffect(index, 2) fires once. A score of 500 gives
                // step 5, which is not below 5, so nothing happens. Scores under 100 give step 0
                // and never exceed the counter.
                int addScore = _score / 100;
                if(addScore > counterForOccupy[_index] && addScore < 5)
                {
                    if (1 <= addScore && addScore <= 4)
                    {
                        counterForOccupy[_index] = addScore;
                    }
                    if (MonoSingletonBase<OccupyModeUI>.IsExists)
                    {
                        MonoSingletonBase<OccupyModeUI>.Instance.ScoreEffect(_index, addScore);
                    }
                }
            }
        }

        private void OnRoleAliveChanged(int _playerID, CharacterStatus.PlayerStatus.AliveState _alive)
        {
            // Only a change to DIED counts; revivals and other states are ignored.
            if (MonoSingletonBase<CharacterStatus>.Instance == null || _alive != CharacterStatus.PlayerStatus.AliveState.DIED)
            {
                return;
            }

            bool isTeamMate = MonoSingletonBase<CharacterStatus>.Instance.IsTeammate(_playerID);
            // A teammate's death scores for index 1 and anyone else's death scores for index 0.
            // The pre-increment stores the new total, and SetScore writes it again and redraws the
            // digits.
            int team = isTeamMate ? 1 : 0;
            SetScore(team, ++mScores[team].Value);
        }
    }
}
