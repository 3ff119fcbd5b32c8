/*
 * Player info panel showing a player's name, level, exp bar, head icon, top roles and battle
 * record, for the local player or another player. Show plays the tweener, closes any open rename
 * panel and calls Init with either the passed PlayerDetailData or the model's own data. Init fills
 * every widget and hands the data to the battle record scroller. The rename and head icon buttons
 * appear only for the local player, and their callbacks update the name label or head image in
 * place. An optional back action passed to Show is registered with GlobalBack and removed in Hide.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using Ixvirex.UI.Lobby.PreferenceMenu.PlayerInfo;

namespace Ixvirex.UI.Lobby.PreferenceMenu
{
    public class PlayerInfoMain : PanelEx
    {
        [SerializeField]
        private CanvasGroup m_CanvasGroup;

        [SerializeField]
        private BattleRecordScrollerControl m_BattleRecordControl;

        [SerializeField]
        private Button m_HeadIconButton;

        [SerializeField]
        private Button m_RenameButton;

        [SerializeField]
        private RawImage m_HeadshotIamge;

        [SerializeField]
        private RenamePanel m_RenamePanel;

        [SerializeField]
        private Texts m_Texts;

        [SerializeField]
        private Sliders m_Sliders;

        [SerializeField]
        private RoleCellView[] m_Roles = new RoleCellView[]{};

        private LobbyPageTweener mShowTweener;

        private PlayerInfoModel mModel;

        private Action mBackAction;

        protected override void Awake()
        {
            base.Awake();

            m_Texts.CombatRecordTitle.text = Localization.Get("個人資訊/戰鬥紀錄");
            
            mModel = new PlayerInfoModel();

            m_HeadIconButton.onClick.AddListener(OnHeadIconButtonClick);
            m_RenameButton.onClick.AddListener(OnRenameButtonClick);

            mShowTweener = LobbyPageTweener.CreateClassPanelTweener(m_Canvas, m_CanvasGroup, .4f);
            mShowTweener.Init();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_HeadIconButton.onClick.RemoveListener(OnHeadIconButtonClick);
            m_RenameButton.onClick.RemoveListener(OnRenameButtonClick);
        }

        public override void Show(params object[] args)
        {
            mShowTweener.Show();
            // Closing first hides a rename panel left open earlier and removes its back listener.
            m_RenamePanel.Close();
            // Cleared so that Hide only removes an action registered by this call.
            mBackAction = null;

            // When args is present, a null or missing first argument still shows the local
            // player's data.
            if (args != null)
            {
                // Show detail data.
                if (args.Length > 0 && args[0] != null)
                {
                    Init(args[0] as ClientData.PlayerDetailData);
                }
                else
                {
                    Init(mModel.GetMyData());
                }

                // Use given back action if any.
                if (args.Length > 1 && args[1] != null)
                {
                    // args[1] is expected to be an Action; it runs on back until Hide removes it.
                    mBackAction = args[1] as Action;
                    GlobalBack.AddListener(mBackAction);
                }
            }
            else
            {
                Init(mModel.GetMyData());
            }
        }

        public override void Hide()
        {
            mShowTweener.Hide();

            // Closes the head icon uploader that OnHeadIconButtonClick may have opened, but only
            // when LobbyModal exists.
            if (LobbyModal.IsExists)
            {
                LobbyModal.Instance.HeadIconUploader.Hide();
            }

            if (mBackAction != null)
            {
                GlobalBack.RemoveListener(mBackAction);
            }
        }

        public void Init(ClientData.PlayerDetailData _playerData)
        {
            m_RenameButton.gameObject.SetActive(_playerData.IsMe);
            m_HeadIconButton.gameObject.SetActive(_playerData.IsMe);

            // User name, user level.
            m_Texts.Name.text = _playerData.Nickname;
            // The level is padded to two digits, so 7 shows as "Lv.07".
            m_Texts.UserLv.text = string.Format("Lv.{0:D2}", _playerData.Level);

            // User exp.
            var maxLv = 100;
            var expSlider = m_Sliders.UserExp;
            // At level 100 the bar is drawn full, without looking up a next level.
            if (_playerData.Level == maxLv)
            {
                expSlider.minValue = 0f;
                expSlider.maxValue = 1f;
                expSlider.value = 1f;
            }
            else
            {
                // The bar spans the cumulative exp of the current and next levels. With 1000 and
                // 1500 and an Exp of 1200, it is 40% full. If either row is missing, the bar is
                // empty.
                var currentRank = Data.AccountRank[_playerData.Level.ToString()];
                var nextRank = Data.AccountRank[(_playerData.Level + 1).ToString()];
                if (currentRank == null || nextRank == null)
                {
                    expSlider.minValue = 0f;
                    expSlider.maxValue = 1f;
                    expSlider.value = 0f;
                }
                else
                {
                    expSlider.minValue = (float)currentRank.累積經驗值;
                    expSlider.maxValue = (float)nextRank.累積經驗值;
                    expSlider.value = (float)_playerData.Exp;
                }
            }
            SetHeadIcon(_playerData);

            // My data.
            var bestRole = _playerData.Roles[0];
            // The role level shown is the first role's, so Roles needs at least one entry here and
            // in SetHeadIcon.
            m_Texts.RoleLv.text = string.Format("Lv.{0}", bestRole.Level);

            // Roles.
            var roleCount = _playerData.Roles.Count;
            // Cells beyond the number of roles are hidden, so cells filled for an earlier player
            // do not stay visible.
            for (var i = 0; i < m_Roles.Length; ++i)
            {
                var cell = m_Roles[i];
                if (i < roleCount)
                {
                    var role = _playerData.Roles[i];
                    cell.UpdateData(role, i);
                }
                else
                {
                    cell.Hide();
                }
            }

            // m_BattleRecordControl must have run its Start before this call, because its model is
            // created there.
            m_BattleRecordControl.LoadData(_playerData);
        }

        private void SetHeadIcon(ClientData.PlayerDetailData _playerData)
        {
            var bestRole = _playerData.Roles[0];
            var defaultIcon = AssetManUtility.GetRoleHeadIconSmallPath(bestRole.Role, bestRole.EquippedSkin);
            // Without a URL, the best role's head icon is used. With one, the downloaded texture
            // is used instead, falling back to the same icon on failure.
            if (string.IsNullOrEmpty(_playerData.HeadIconURL))
            {
                AssetManUtility.SetIconFromBundle(m_HeadshotIamge, defaultIcon);
            }
            else
            {
                // The head image can therefore change after Init returns, when the download
                // finishes.
                StartCoroutine(DownloadIcon(_playerData.HeadIconURL, defaultIcon));
            }
        }

        private IEnumerator DownloadIcon(string _url, string _defaultIcon)
        {
            var www = new WWW(_url);
            // Yielding the WWW object suspends the coroutine until the request finishes.
            yield return www;

            if (www.isDone && string.IsNullOrEmpty(www.error))
            {
                m_HeadshotIamge.texture = www.texture;
            }
            else
            {
                AssetManUtility.SetIconFromBundle(m_HeadshotIamge, _defaultIcon);
            }
        }

        private void OnHeadIconButtonClick()
        {
            // The uploader receives the current image and reports back through OnChooseHeadIcon.
            LobbyModal.Instance.HeadIconUploader.Show(m_HeadshotIamge.texture, OnChooseHeadIcon);
        }

        private void OnRenameButtonClick()
        {
            m_RenamePanel.Show();
            // The callback is set after Show, and OnRenameDone clears it, so later closes, such as
            // the one in Show, do not rewrite the name.
            m_RenamePanel.Callback = OnRenameDone;
        }

        private void OnRenameDone()
        {
            // The name is read from ClientData after the rename, not from the input field.
            m_Texts.Name.text = ClientData.Instance.UserData.name;
            m_RenamePanel.Callback = null;
        }

        private void OnChooseHeadIcon(Texture _texture)
        {
            // A null texture restores the icon from the local player's freshly refreshed data.
            if (_texture == null)
            {
                SetHeadIcon(mModel.GetMyData());
            }
            else
            {
                m_HeadshotIamge.texture = _texture;
            }
        }

        [Serializable]
        private class Texts
        {
            public Text Name;
            public Text UserLv;
            public Text RoleLv;
            public Text CombatRecordTitle;
        }

        [Serializable]
        private class Sliders
        {
            public Slider UserExp;
        }
    }
}
