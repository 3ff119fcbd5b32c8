/*
 * Runs the gacha step of the lobby tutorial. Awake subscribes to ClientData's draw event, and
 * Start fills the localized texts of three slot columns. Request disables the button, shows
 * loading and writes a single free draw on slot1 to the socket. The draw event hides loading. On
 * success it plays the opening animation with a box sprite for a fixed slot, and the animation
 * callback shows the results and ends the step; on failure the step ends at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ixvirex;
using Ixvirex.Networking;
using Ixvirex.UI.Lobby;
using Ixvirex.UI.Lobby.Store.Gatcha;
using UnityEngine.UI;

namespace Ixvirex.Tutorials.Lobby
{
    public class Gatcha : MonoBehaviour
    {
        [SerializeField]
        private LobbyTutorialMain m_TutorialMain = null;
        [SerializeField]
        private LoadingModal m_Loading = null;
        [SerializeField]
        private GatchaResultPanel m_ResultPanel = null;
        [SerializeField]
        private GachaAnimModal m_AnimationPanel = null;
        [SerializeField]
        private Button m_GatchaButton = null;
        private GachaData.GatchaSlot mSlot = null;
        [SerializeField]
        private Text[] m_GatchaTitles = new Text[0];
        [SerializeField]
        private Text[] m_GatchaDescriptions = new Text[0];
        [SerializeField]
        private Text[] m_OnceButtonTitles = new Text[0];
        [SerializeField]
        private Text[] m_TenTimesButtonTitles = new Text[0];

        /// <summary>
        /// Slot order of the UI columns: column 0 shows slot3. Each of the four Text arrays needs
        /// at least 3 entries, since SetData indexes 0..2.
        /// </summary>
        private readonly string[] mSlotNames = new string[]
        {
            "slot3", "slot1", "slot2",
        };
        private List<string> mResult = new List<string>();

        private void Awake()
        {
            ClientData.Instance.Event_DrawGasha += Event_Gatcha;
        }

        private void Start()
        {
            SetData();
            StartCoroutine(LoadIcons());
        }

        private void OnDestroy()
        {
            ClientData.Instance.Event_DrawGasha -= Event_Gatcha;
        }

        public void Request()
        {
            m_GatchaButton.interactable = false;
            m_Loading.Show();

            // The doubled braces are escapes in string.Format and produce literal braces, giving
            // play_gasha {"times":1,...}.
            NetworkManager.Instance.WriteSocket(string.Format("play_gasha {{\"times\":1,\"money_type\":0,\"slot\":\"slot1\",\"free\":1}}"));
        }

        private void SetData()
        {
            for (int i = 0; i < 3; i++)
            {
                string slotName = mSlotNames[i];

                m_GatchaTitles[i].text = Localization.Get(string.Format("轉蛋/{0}名稱_一般", slotName));
                m_GatchaDescriptions[i].text = Localization.Get(string.Format("轉蛋/{0}說明_一般", slotName));

                m_OnceButtonTitles[i].text = Localization.Get("轉蛋/單抽");
                m_TenTimesButtonTitles[i].text = Localization.Get("轉蛋/十連抽");
            }
        }

        private IEnumerator LoadIcons()
        {
            yield return null;
        }

        // Parameter : 播放開轉蛋動畫時的轉蛋箱, 根據類型顯示不同顏色的轉蛋箱
        private Sprite GetAnimBox(GachaData.GatchaSlot _slot)
        {
            // A VIP level above 0 takes priority over currency; otherwise gold gives the silver
            // box, diamond gives the gold box, and any other currency gives the fallback sprite.
            if (_slot.VIPLevel > 0)
                return SpriteSheet.GetSprite("pic_box_red");

            switch (_slot.Currency)
            {
                case Currency.Gold:
                    return SpriteSheet.GetSprite("pic_box_silver");
                case Currency.Diamond:
                    return SpriteSheet.GetSprite("pic_box_gold");
            }
            return SpriteSheet.GetSprite("animation_gacha_384x384");
        }

        /// <summary>
        /// The gacha button is not re-enabled here on either outcome.
        /// </summary>
        private void Event_Gatcha(bool _result, List<string> _data)
        {
            m_Loading.Hide();

            if (_result)
            {
                mResult = _data;
                // The slot is built from a fixed ID, not from the response.
                mSlot = new GachaData.GatchaSlot("60001");
                // The lambda reads the fields when it is invoked, not when it is created.
                System.Action action = () => Callback_AnimationPlayed(mResult, mSlot, null);
                m_AnimationPanel.Show(_data, action, GetAnimBox(mSlot));
            }
            else
            {
                m_TutorialMain.StepEnd();
            }
        }

        // 播放轉蛋動畫完會後會直接到這裡
        private void Callback_AnimationPlayed(List<string> _data, GachaData.GatchaSlot _slot, System.Action _nextCallback)
        {
            // Shows the stored fields and then ends the tutorial step.
            m_ResultPanel.Show(mResult, mSlot, null);
            m_TutorialMain.StepEnd();
        }
    }
}
