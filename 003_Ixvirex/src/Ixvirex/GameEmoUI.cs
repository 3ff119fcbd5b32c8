/*
 * Shows an emotion picker in multiplayer matches and plays emotion faces above players. Start
 * builds one slide button per sprite under the select button, and clicking the select button
 * toggles them. Pressing one sends an RPC to all clients with this player's id and the emotion,
 * closes the menu and starts a 1-second cooldown, during which Update disables the select button.
 * PlayEmotionFace shows the face over the given player, creating one UIEmoFace per player id on
 * first use and reusing it afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
    public class GameEmoUI : MonoBehaviour
    {
        [SerializeField] private Button m_EmotionSelectButton = null;
        [SerializeField] private List<RectTransform> m_EmoButtonPos = null;
        [SerializeField] private SlideButton m_EmoButtonSample = null;
        [SerializeField] private Sprite[] m_AllEmoSprites = null;
        [SerializeField] private Image m_CdImage = null;

        [SerializeField] private Sprite m_SelectBtnOff = null;
        [SerializeField] private Sprite m_SelectBtnOn = null;

        private bool mIsMenuOpen = false;
        private float mCdTimeMax = 1.0f;
        private float mCdTimeNow = 0.0f;
        private EmotionType mSelectEmotion = EmotionType.None;

        private List<SlideButton> mEmoButtonList = new List<SlideButton>();
        private Dictionary<int, UIEmoFace> mPlayerEmotionDict = new Dictionary<int, UIEmoFace>();


        public void PlayEmotionFace(int _rid, EmotionType _type)
        {
            // Each guard silently drops the emotion when the character data, that player's
            // operator or the camera manager is missing.
            if (CharacterStatus.Instance == null)
                return;

            if (CharacterStatus.Instance.GetPlayerOperator(_rid) == null)
                return;

            if (CameraControlManager.Instance == null)
                return;

            int emotionType = (int)_type;
            UIEmoFace emoFace;
            if (mPlayerEmotionDict.TryGetValue(_rid, out emoFace))
            {
                emoFace.gameObject.SetActive(true);
            }
            else
            {
                // New faces get ObstacleLayer here, replacing the NothingLayer set inside
                // CreateNewEmoPlayer; reused faces keep their layer.
                emoFace = CreateNewEmoPlayer(_rid);
                emoFace.SetObstacleLayer(LayerManager.ObstacleLayer);
            }
            emoFace.PlayerEmotion(emotionType);
        }

        private void Start()
        {
            this.InitAllEmoButton();
        }

        private void Update()
        {
            mCdTimeNow = Mathf.Max(0, mCdTimeNow - Time.deltaTime);

            if (m_EmotionSelectButton != null)
            {
                // Mathf.Max clamps the timer to exactly 0, so the button becomes clickable again
                // on the frame the cooldown ends; e.g. 0.4 seconds left gives a 0.4 fill below.
                m_EmotionSelectButton.interactable = (mCdTimeNow == 0);
            }

            if (m_CdImage != null)
            {
                m_CdImage.fillAmount = mCdTimeNow / mCdTimeMax;
            }
        }

        private void OnDestroy()
        {
            if (m_EmotionSelectButton != null)
            {
                m_EmotionSelectButton.onClick.RemoveAllListeners();
            }
        }

        private void InitAllEmoButton()
        {
            if (m_EmotionSelectButton == null)
                return;

            // Single-player mode hides the picker and builds no buttons.
            if (GameLogic.IsSingleMode)
            {
                m_EmotionSelectButton.gameObject.SetActive(false);
                return;
            }

            if (m_EmoButtonSample == null)
            {
                return;
            }

            // A select button left of its anchor uses the stored offsets as they are; otherwise
            // both x and y of each offset are negated.
            bool isLeft = m_EmotionSelectButton.GetComponent<RectTransform>().anchoredPosition.x < 0;

            // Sprite index i becomes EmotionType i, so sprite order must follow the enum's numeric
            // order, and m_EmoButtonPos needs at least as many entries as there are sprites.
            for (int i = 0; i < m_AllEmoSprites.Length; i++)
            {
                SlideButton emoButton = GameObject.Instantiate(m_EmoButtonSample);
                EmotionType emoType = (EmotionType)i;
                emoButton.SetImage(m_AllEmoSprites[i], Vector3.zero);
                emoButton.transform.SetParent(m_EmotionSelectButton.transform);
                emoButton.transform.localScale = Vector3.one;
                emoButton.SetRectPosition(m_EmoButtonPos[i].anchoredPosition * (isLeft ? 1 : -1));
                mEmoButtonList.Add(emoButton);

                // emoType is declared inside the loop, so each callback captures its own emotion.
                emoButton.SetPointDownCallBack(() => {
                    mSelectEmotion = emoType;
                    this.SendEmotion();
                });
            }

            m_EmotionSelectButton.onClick.AddListener(() =>
            {
                // Toggling is ignored while the sniper scope is on.
                if (AttackManager.Instance.IsSniperScopeOn)
                    return;

                mIsMenuOpen = !mIsMenuOpen;

                SetMenuOpen(mIsMenuOpen);
            });

            // Applies the initial closed state, hiding every emotion button.
            this.SetMenuOpen(this.mIsMenuOpen);
        }

        private void SetMenuOpen(bool _open)
        {
            foreach (var slideButton in mEmoButtonList)
            {
                if (_open)
                {
                    slideButton.Show();
                }
                else
                {
                    slideButton.Hide();
                }
            }

            m_EmotionSelectButton.image.sprite = _open ? m_SelectBtnOn : m_SelectBtnOff;
            // Every open or close clears the pending selection.
            mSelectEmotion = EmotionType.None;
        }

        private void SendEmotion()
        {
            if (AttackManager.Instance.IsSniperScopeOn)
                return;

            if (mSelectEmotion != EmotionType.None)
            {
                // GSRPCMode.All includes the sending client, and the id sent is this player's own.
                GameNetwork.RPC("RPC_EmotionFace", GSRPCMode.All, CharacterStatus.Instance.MinePlayerID, (int)mSelectEmotion);
                mCdTimeNow = mCdTimeMax;
                mIsMenuOpen = false;
                this.SetMenuOpen(mIsMenuOpen);
            }
        }

        private UIEmoFace CreateNewEmoPlayer(int _rid)
        {
            UIEmoFace emoFace = UIManager.Instance.MarksUI.CreateEmoFaceUI();
            var targetTrans = CharacterStatus.Instance.GetPlayerOperator(_rid).RoleLookPt;
            emoFace.SetFollowTrans(targetTrans);
            emoFace.SetOffset(Vector3.up * 0.15f);
            emoFace.SetObstacleLayer(LayerManager.NothingLayer);
            // Only reached after a TryGetValue miss, so Add never meets a duplicate id.
            mPlayerEmotionDict.Add(_rid, emoFace);
            return emoFace;
        }

        public void SetActive(bool _active)
        {
            this.m_EmotionSelectButton.gameObject.SetActive(_active);
        }
    }
}
