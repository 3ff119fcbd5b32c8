/*
 * View component for a single name plate that NameManager drives. Its setters push the name,
 * colours, HP fill and shield values into serialized UI references. Show and Hide toggle the whole
 * GameObject. The name and HP setters and ShieldColor check their references for null; the other
 * shield members call m_Shield directly.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

//==========================================
// 名稱:名字組件基本類(Name Unit)
// 用途:所有關於角色名字的顯示、更新等操作皆由此基本類型操作
//==========================================
namespace Ixvirex
{
    public class NameUnit : MonoBehaviour
    {
        /// <summary>
        /// Serializable wrapper, so the Text reference is assigned through a nested field in the
        /// inspector.
        /// </summary>
        [Serializable]
        private class NameText
        {
            public Text Name;
        }

        [SerializeField]
        private NameText mName;

        [SerializeField]
        private Image mBlood;

        [SerializeField]
        private Image mEnemyPointer;

        [SerializeField]
        private UIFlash mTeamWarMark;

        [SerializeField]
        private UIFlash mTeamFindEnemy;

        [SerializeField]
        private UI_PlayerShield m_Shield;

        public string Name
        {
            set
            {
                if (mName != null && mName.Name != null)
                {
                    mName.Name.text = value;
                }
            }
        }

        public Color NameColor
        {
            set
            {
                if (mName != null && mName.Name != null)
                {
                    mName.Name.color = value;
                }
            }
        }

        public Image Blood
        {
            get
            {
                return mBlood;
            }
        }

        /// <summary>
        /// Written to Image.fillAmount, which Unity clamps to the range 0–1.
        /// </summary>
        public float BloodValue
        {
            set
            {
                if (mBlood != null)
                {
                    mBlood.fillAmount = value;
                }
            }
        }

        public Color BloodColor
        {
            set
            {
                if (mBlood != null)
                {
                    mBlood.color = value;
                }
            }
        }

        public Color ShieldColor
        {
            set
            {
                if (m_Shield != null)
                {
                    m_Shield.SetColor(value);
                }
            }
        }

        public Image EnemyPointer
        {
            get
            {
                return mEnemyPointer;
            }
        }

        public UIFlash TeamWarMark
        {
            get
            {
                return mTeamWarMark;
            }
        }

        public UIFlash TeamFindEnemy
        {
            get
            {
                return mTeamFindEnemy;
            }
        }

        /// <summary>
        /// Calls SetActive only when the state would change, so the repeated calls from
        /// NameManager's update loop cost nothing extra.
        /// </summary>
        public void Show()
        {
            if (!base.gameObject.activeSelf)
            {
                base.gameObject.SetActive(true);
            }
        }

        public void Hide()
        {
            if (base.gameObject.activeSelf)
            {
                base.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Enables the shield-energy display with its starting amount. m_Shield must be assigned,
        /// because this member does not check it for null.
        /// </summary>
        public void ActiveSEP(float _initPoint)
        {
            m_Shield.SetShieldPointEnable(_initPoint);
        }

        public void ActiveSBP(float _initBlock)
        {
            m_Shield.SetShieldBlockEnable(_initBlock);
        }

        public float ShieldEnergy
        {
            set
            {
                m_Shield.SetPlayerSEP(value);
            }
        }

        public float ShieldBlock
        {
            set
            {
                m_Shield.SetPlayerSBP(value);
            }
        }
    }
}
