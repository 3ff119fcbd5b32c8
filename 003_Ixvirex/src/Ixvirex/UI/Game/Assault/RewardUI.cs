/*
 * Drives the end-of-match reward panel: it fills reward and bonus texts from an SFinal, fades the
 * panel in, plays the frame animation, optionally hands off to a chest animation and reward-item
 * modal, then reveals the lobby and retry buttons. Show starts a coroutine that only finishes once
 * a button click sets Result, so callers can yield on it and then read Result. Animation_OnEnd
 * runs independently whenever an animation section ends, and shows the event-item badge from
 * ClientData.Instance.Final rather than from the data passed to Show.
 */
namespace Ixvirex.UI.Game.Assault
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;
    using DG.Tweening;
    using Ixvirex.UI.Lobby;

    internal class RewardUI : MonoBehaviour
    {
        /// <summary>
        /// Inspector groupings that keep the serialized references for buttons, labels, sprites and
        /// bonus rows together.
        /// </summary>
        [Serializable]
        class Buttons
        {
            public Button BackLobby;
            public AgainButtonTimer TryAgain;
        }
        [Serializable]
        class Texts
        {
            public Text RoleExp, Money, UserExp, RankingScore, BackLobby;
            public Text BonusRoleExp, BonusMoney, BonusUserExp, BonusRankingScore;
            public Text Bonus;
        }
        [Serializable]
        class Sprites
        {
            public Sprite Text_Assault_1, Text_Assault_2, Text_DoA_1, Text_DoA_2;
        }
        [Serializable]
        class GameObjects
        {
            public GameObject Set_Bonus1, Set_Bonus2, Set_Bonus3, Set_Bonus4;
            public GameObject Text_Bonus;
        }
        [Serializable]
        class EventItem
        {
            public GameObject Root;
            public RawImage Icon;
            public Text Description;
        }


        /// <summary>
        /// Result stays None until BackLobbyOnClick or TryAgainOnClick changes it; Show_co polls it
        /// to know when to finish.
        /// </summary>
        public enum ResulType { None, BackLobby, TryAgain, WeaponUp,}

        /// <summary>
        /// Its interactable and blocksRaycasts flags follow Switch, and its alpha is faded in by
        /// Switch(true).
        /// </summary>
        [SerializeField] CanvasGroup m_RootCanvas;
        [SerializeField] FrameAnim m_Animation;

        [SerializeField] Buttons m_Buttons;
        [SerializeField] Texts m_Texts;
        [SerializeField] GameObjects m_Set;

        [SerializeField] EventItem m_EventItem;

        /// <summary>
        /// Hold the looping bonus colour tweens started in Show_co.
        /// </summary>
        Tweener mTweener1;
        Tweener mTweener2;
        Tweener mTweener3;
        Tweener mTweener4;

        public ResulType Result { get; private set; }

        /// <summary>
        /// Both buttons start hidden and are only revealed by ShowButtons once the result sequence
        /// reaches that point.
        /// </summary>
        void Awake()
        {
            //closed at first, when received response, show it
            m_Buttons.BackLobby.gameObject.SetActive(false);
            m_Buttons.TryAgain.Hide();

            m_Buttons.BackLobby.onClick.AddListener(BackLobbyOnClick);
            m_Buttons.TryAgain.Event_OnClick += TryAgainOnClick;

            m_Animation.OnEnd.AddListener(Animation_OnEnd);
        }
        /// <summary>
        /// Removes the same handlers Awake added, so the buttons and the animation keep no
        /// delegates pointing at this destroyed component.
        /// </summary>
        void OnDestroy()
        {
            m_Buttons.BackLobby.onClick.RemoveListener(BackLobbyOnClick);
            m_Buttons.TryAgain.Event_OnClick -= TryAgainOnClick;

            m_Animation.OnEnd.RemoveListener(Animation_OnEnd);
        }

        /// <summary>
        /// Fires for every section end, but only the end of "play" matters: it switches the
        /// animation to the "repeat" section and plays the lighting sound.
        /// </summary>
        private void Animation_OnEnd(UltraAnim _ani, string _name)
        {
            if (_name.Equals("play"))
            {
                _ani.PlaySection("repeat", -1);

				if(AudioMixerManager.Instance != null)
				    AudioMixerManager.Instance.PlaySoundFromBulitInAsset("Audio/UI/sound_ui_lighting", "sound");

                // play event item animation
                SFinal final = ClientData.Instance.Final;
                // The badge is hidden when there is no final data, no reward or no event item id;
                // an id missing from Data.Item leaves the badge's active state as it was.
                if (final == null || final.reward ==  null || string.IsNullOrEmpty(final.reward.eventItem))
                {
                    m_EventItem.Root.SetActive(false);
                }
                else
                {
                    Data_Item item;
                    if(Data.Item.TryGet(final.reward.eventItem, out item))
                    {
                        string path = string.Format("pic/item/{0}", item.ICON圖號);
                        AssetManUtility.SetIconFromBundle(m_EventItem.Icon, path);

                        string name = Localization.Utility.GetItemName(item);
                        m_EventItem.Description.text = Localization.GetMappingFormat("蒐集道具tip/獲得道具", name);
                        m_EventItem.Description.text += string.Format(" x {0}", final.reward.eventItemNum.ToString());
                        // The description is fully transparent here, and it only becomes visible
                        // when PlayEventItemAnimation's scale tween completes.
                        m_EventItem.Description.color = new Color(0,0,0,0);

                        PlayEventItemAnimation(0, 0.8f, Ease.OutElastic);
                    }
                }
            }
        }

        /// <summary>
        /// Pops the event-item badge in: it is moved to the given x, shrunk to 0.1, activated, then
        /// after a 0.1 s pause it scales to 1 over _duration with _ease, and on completion the text
        /// turns opaque yellow.
        /// </summary>
        void PlayEventItemAnimation(float _startXPos, float _duration, Ease _ease)
        {
            RectTransform rect = m_EventItem.Root.GetComponent<RectTransform>();

            // move to start position
            Vector2 p = rect.anchoredPosition;
            p.x = _startXPos;
            rect.anchoredPosition = p;

            // The z scale of 0 is not a problem because DOScale(1) sets every axis to 1.
            rect.transform.localScale = new Vector3(0.1f, 0.1f, 0);

            m_EventItem.Root.SetActive(true);

            // scale to original size
            var sequence = DOTween.Sequence();
            // Goto(0f, true) jumps to the start of the paused sequence and starts it playing.
            sequence.AppendInterval(0.1f).Append(rect.DOScale(1, _duration).SetEase(_ease)).OnComplete(() => { m_EventItem.Description.color = new Color(1, 1, 0, 1.0f); }).Pause().Goto(0f, true);
        }

        void BackLobbyOnClick()
        {
            Result = ResulType.BackLobby;
        }

        void TryAgainOnClick()
        {
            Result = ResulType.TryAgain;
        }

        /// <summary>
        /// Puts the panel back to a waiting state: no result, animation stopped, input disabled.
        /// </summary>
        public void Init()
        {
            Result = ResulType.None;
            m_Animation.Stop();
            Switch(false);
        }

        /// <summary>
        /// Only true fades the panel in, starting from alpha 0 so it cannot flash at full opacity;
        /// false turns off input and raycast blocking but leaves alpha untouched, and returns null,
        /// so yielding on it does not wait.
        /// </summary>
        public YieldInstruction Switch(bool _active)
        {
            m_RootCanvas.interactable = m_RootCanvas.blocksRaycasts = _active;
            if (_active)
            {
                m_RootCanvas.alpha = 0;//м залесь чтоб не было кратковременного появлени¤
                return m_RootCanvas.DOFade(1, 1).WaitForCompletion();
            }
            return null;
        }

        /// <summary>
        /// The returned Coroutine completes only after the player clicks one of the buttons.
        /// </summary>
        public YieldInstruction Show(SFinal _data)
        {
            return StartCoroutine(Show_co(_data));
        }

        IEnumerator Show_co(SFinal _data)
        {
            Result = ResulType.None;
            m_Animation.Stop();
            // The one-frame yield comes after the animation stops and before the texts are filled.
            yield return null;
            yield return StartCoroutine(LoadData_co(_data));

            // The pulsing tweens start only when the reward has activity data whose Updated flag
            // is set, which is the same condition LoadData_co uses to show the bonus rows.
            ISDataUpdated statusChecker = _data.reward == null ? null : _data.reward.activity;
            if (statusChecker != null && statusChecker.Updated)
            {
                m_Texts.Bonus.color = Color.white;
                // Because of From(), each label starts at the orange colour and animates back to
                // the white set just above; Yoyo with -1 loops keeps it pulsing.
                mTweener1 = m_Texts.Bonus
                    .DOColor(new Color(1.0f, 0.7f, 0.0f), 0.5f)
                    .From()
                    .SetDelay(0.5f)
                    .SetEase(Ease.Linear)
                    .SetLoops(-1, LoopType.Yoyo);

                m_Texts.BonusRoleExp.color = Color.white;
                mTweener2 = m_Texts.BonusRoleExp
                    .DOColor(new Color(1.0f, 0.7f, 0.0f), 0.5f)
                    .From()
                    .SetDelay(0.5f)
                    .SetEase(Ease.Linear)
                    .SetLoops(-1, LoopType.Yoyo);

                m_Texts.BonusMoney.color = Color.white;
                mTweener3 = m_Texts.BonusMoney
                    .DOColor(new Color(1.0f, 0.7f, 0.0f), 0.5f)
                    .From()
                    .SetDelay(0.5f)
                    .SetEase(Ease.Linear)
                    .SetLoops(-1, LoopType.Yoyo);

                m_Texts.BonusUserExp.color = Color.white;
                mTweener4 = m_Texts.BonusUserExp
                    .DOColor(new Color(1.0f, 0.7f, 0.0f), 0.5f)
                    .From()
                    .SetDelay(0.5f)
                    .SetEase(Ease.Linear)
                    .SetLoops(-1, LoopType.Yoyo);

                m_Texts.BonusRankingScore.color = Color.white;
                // The ranking-score bonus pulses in green instead of orange.
                mTweener4 = m_Texts.BonusRankingScore
                    .DOColor(new Color(0.0f, 1.0f, 0.0f), 0.5f)
                    .From()
                    .SetDelay(0.5f)
                    .SetEase(Ease.Linear)
                    .SetLoops(-1, LoopType.Yoyo);
            }

            // The countdown subtracts the time since the response arrived from the server's
            // remaining time. For example, partyRemainTime 30 received at Time.time 100 and shown
            // at 112 gives 18 s; shown at 140 gives -10, clamped to 0.
            float remainTime = Mathf.Max(_data.partyRemainTime - (Time.time - _data.ReceivedTime), 0);
            m_Buttons.TryAgain.StartCountDown(remainTime);

            // show
            yield return Switch(true);
            // A temporary listener turns the end of the "play" section into a flag the coroutine
            // can poll; it is removed afterwards so later section ends do not touch this closure.
            bool aniDone = false;
            UnityAction<UltraAnim, string> waitAniEndAct = (a, b) => { aniDone = true; };
            m_Animation.OnEnd.AddListener(waitAniEndAct);
            m_Animation.PlaySection("play", 0);
			if(AudioMixerManager.Instance != null)
			    AudioMixerManager.Instance.PlaySoundFromBulitInAsset("Audio/UI/sound_ui_fall", "sound");

            while (!aniDone)
                yield return null;
            m_Animation.OnEnd.RemoveListener(waitAniEndAct);

            //auto open treasure box
            if (_data.reward != null && _data.reward.chest != null
                && _data.reward.drop != null && _data.reward.drop.Length > 0)
            {
                yield return new WaitForSeconds(0.5f);
                string chestAnimType = GetAnimBox(_data.reward.chest);
                // The drops are copied into a list for the modal, and the modal is only opened by
                // the callback passed to the chest animation.
                List<IRewardItem> items = new List<IRewardItem>(_data.reward.drop);
                Action animCallback = () =>
                {
                    RewardItemsModal ui = UIManager.Instance.RewardItemsUI;
                    ui.Event_Confirm += OnRewardItemsUIClosed;
                    ui.Event_Cancel += OnRewardItemsUIClosed;
                    ui.Show(items);
                };
                // The chest UI receives an object array with the callback first and the animation
                // name second.
                var p = new object[] { animCallback, chestAnimType };
                UIManager.Instance.ChestAnimUI.Show(p);
            }
            else
            {
                ShowButtons();
            }

            // The coroutine blocks here until a button click sets Result.
            while (Result == ResulType.None)
                yield return null;
        }

        /// <summary>
        /// Subscribed to both confirm and cancel, so whichever fires removes both handlers before
        /// the buttons are shown. This prevents a later use of the shared modal from calling back
        /// into this panel.
        /// </summary>
        private void OnRewardItemsUIClosed()
        {
            UIManager.Instance.RewardItemsUI.Event_Confirm -= OnRewardItemsUIClosed;
            UIManager.Instance.RewardItemsUI.Event_Cancel -= OnRewardItemsUIClosed;
            ShowButtons();
        }

        /// <summary>
        /// Back to lobby is always shown; retry is offered only after the tutorial is complete.
        /// </summary>
        private void ShowButtons()
        {
            m_Buttons.BackLobby.gameObject.SetActive(true);
            bool isTutorialDone = TutorialSwitch.IsTutorialCompleted();
            if (isTutorialDone)
            {
                //show button
                m_Buttons.TryAgain.Show();
            }
            else
            {
                //hide button
                m_Buttons.TryAgain.Hide();
            }
        }

        /// <summary>
        /// The lobby label is set before any check, so it is filled even when _data is null. A null
        /// _data, or a reward that is missing or not Updated, ends the coroutine early and leaves
        /// all other texts and bonus rows as they were.
        /// </summary>
        public IEnumerator LoadData_co(SFinal _data)
        {
            yield return null;

            m_Texts.BackLobby.text = Localization.Get("介面文字/返回大廳", "back to lobby");

            if (_data == null)
            {
                yield break;
            }

            ISDataUpdated rewardStatusChecker = _data.reward;
            if(rewardStatusChecker == null || rewardStatusChecker.Updated == false)
            {
                yield break;
            }

            m_Texts.Money.text = _data.reward.gamoney.ToString();
            m_Texts.RoleExp.text = _data.reward.roleExp.ToString();
            m_Texts.UserExp.text = _data.reward.userExp.ToString();
            m_Texts.RankingScore.text = _data.reward.rankingScore.ToString();

            ISDataUpdated statusChecker = _data.reward.activity;
            if (statusChecker != null && statusChecker.Updated)
            {
                m_Set.Text_Bonus.SetActive(true);

                // A positive activity gamoney turns on bonus rows 1 to 3, and row 4 only when
                // rankingScore is also positive. For example, gamoney 50 and rankingScore 0 shows
                // three rows and hides the ranking row.
                if (_data.reward.activity.gamoney > 0)
                {
                    m_Set.Set_Bonus1.SetActive(true);
                    m_Set.Set_Bonus2.SetActive(true);
                    m_Set.Set_Bonus3.SetActive(true);
                    m_Texts.Bonus.text = string.Format(Localization.Get("結算文字/隊伍加成", "隊伍加成{0}倍獎勵"), _data.reward.activity.bonus.ToString());
                    m_Texts.BonusMoney.text = "+" + _data.reward.activity.gamoney.ToString();
                    m_Texts.BonusRoleExp.text = "+" + _data.reward.activity.roleExp.ToString();
                    m_Texts.BonusUserExp.text = "+" + _data.reward.activity.userExp.ToString();

                    if (_data.reward.activity.rankingScore > 0)
                    {
                        m_Texts.Bonus.text += "／" + Localization.Get("結算介面/排行榜加倍", "獲得排行榜積分加倍");
                        m_Set.Set_Bonus4.SetActive(true);
                        m_Texts.BonusRankingScore.text = "+" + _data.reward.activity.rankingScore.ToString();
                    }
                    else
                    {
                        m_Set.Set_Bonus4.SetActive(false);
                    }
                }
                else
                {
                    // With no money bonus, the activity is treated as a ranking-only bonus: only
                    // row 4 is shown.
                    m_Texts.Bonus.text = string.Format(Localization.Get("結算介面/排行榜加倍", "獲得排行榜積分加倍"), new object[0]);
                    m_Set.Set_Bonus4.SetActive(true);
                    m_Texts.BonusRankingScore.text = "+" + _data.reward.activity.rankingScore.ToString();
                    m_Set.Set_Bonus1.SetActive(false);
                    m_Set.Set_Bonus2.SetActive(false);
                    m_Set.Set_Bonus3.SetActive(false);
                }
            }
            else
            {
                // Without updated activity data, the header and all four bonus rows are hidden.
                m_Set.Text_Bonus.SetActive(false);
                m_Set.Set_Bonus1.SetActive(false);
                m_Set.Set_Bonus2.SetActive(false);
                m_Set.Set_Bonus3.SetActive(false);
                m_Set.Set_Bonus4.SetActive(false);
            }
        }

        /// <summary>
        /// Picks the chest-opening animation name: the item's 使用時動畫 value when the id is found and
        /// the value is non-empty, otherwise "pic_box_silver".
        /// </summary>
        string GetAnimBox(string _chestItemID)
        {
            Data_Item item;
            if (Data.Item.TryGet(_chestItemID, out item))
            {
                if (!String.IsNullOrEmpty(item.使用時動畫))
                {
                    return item.使用時動畫;
                }
                else
                {
                    return "pic_box_silver";
                }
            }
            else
            {
                return "pic_box_silver";
            }
        }
    }
}
