/*
 * Plays the level-up sequence. Create instantiates the panel prefab and starts a coroutine that
 * shows the user panel and then the role panel, each only when its data is present, with a
 * background animation and sound each time. Each sub-panel's coroutine keeps running until its
 * close button hides it. After both, the canvas is hidden, IsDone is set, and the object is
 * destroyed a frame later. Wait lets callers yield until IsDone is true.
 */
using UnityEngine;
using System.Collections;

namespace Ixvirex.UI.LevelUp
{
    class LevelUpMain : MonoBehaviour
    {
        [SerializeField]
        private Canvas m_Canvas;
        [SerializeField]
        private LevelUp_User m_User;
        [SerializeField]
        private LevelUp_Role m_Role;

        [SerializeField]
        private UnityEngine.UI.FrameAnim m_Ani_CommonBG;

        [System.Serializable]
        class FrameAnims
        {
            public UnityEngine.UI.FrameAnim CommonBG;
        }

        public static LevelUpMain Create(SLevelUP _data)
        {
            // No panel is created when there is nothing to show, so callers must handle a null
            // result.
            if (_data == null || (_data.role == null && _data.user == null))
            {
                return null;
            }

            const string PREFAB_PATH = "Prefabs/UI/Lobby/LevelUpPanel";
            LevelUpMain panel = Res.InstantiateComponent<LevelUpMain>(PREFAB_PATH);
            panel.Show(_data);

            return panel;
        }

        public bool IsDone { get; private set; }

        void OnAniCommonBGEnd(UnityEngine.UI.UltraAnim _ani, string _section)
        {
            // The listener removes itself, so the replay section starts once per play; the next
            // panel's block adds it again before playing.
            _ani.OnEnd.RemoveListener(OnAniCommonBGEnd);
            _ani.PlaySection("replay", -1);
            if (AudioMixerManager.Instance != null)
            {
                AudioMixerManager.Instance.PlaySoundFromBulitInAsset("Audio/UI/sound_ui_lighting", "sound");
            }
        }

        void Show(SLevelUP _data)
        {
            StartCoroutine(Show_co(_data));
        }

        IEnumerator Show_co(SLevelUP _data)
        {
            IsDone = false;
            m_Canvas.enabled = true;

            if (_data.user != null && _data.user.hasData)
            {
                m_Ani_CommonBG.OnEnd.AddListener(OnAniCommonBGEnd);
                m_Ani_CommonBG.PlaySection("play", 0);
                if (AudioMixerManager.Instance != null)
                {
                    AudioMixerManager.Instance.PlaySoundFromBulitInAsset("Audio/UI/sound_ui_fall", "sound");
                }
                // Yielding on the sub-panel's coroutine holds the role panel back until the user
                // panel's close button is pressed.
                yield return StartCoroutine(m_User.Show_co(_data));
            }

            if (_data.role != null && _data.role.hasData)
            {
                m_Ani_CommonBG.OnEnd.AddListener(OnAniCommonBGEnd);
                m_Ani_CommonBG.PlaySection("play", 0);
                if (AudioMixerManager.Instance != null)
                {
                    AudioMixerManager.Instance.PlaySoundFromBulitInAsset("Audio/UI/sound_ui_fall", "sound");
                }
                yield return StartCoroutine(m_Role.Show_co(_data));
            }

              m_Canvas.enabled = false;
            // IsDone is set before the one-frame wait, so anything polling it sees true before the
            // object is destroyed.
            IsDone = true;

            yield return null;
            Destroy(gameObject);
        }

        public YieldInstruction Wait()
        {
            // The loop runs through Undead.StartCo rather than this object's own coroutine runner.
            return Undead.StartCo(Wait_co());
        }

        IEnumerator Wait_co()
        {
            while (IsDone == false)
            {
                yield return null;
            }
        }
    }
}
