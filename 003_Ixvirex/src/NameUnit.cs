/*
 * Overhead display for a character: name text, health and shield fill images, a GProot object and
 * an enemy pointer. Every setter writes only when its target component is assigned, so missing
 * parts are skipped silently. ShieldValue also keeps GProot active only while the value is above
 * zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class NameUnit : MonoBehaviour
{
    // 目前只有玩家頭上會有 先這樣寫吧 未來如果要共用再調整

    [SerializeField]
    NameText mName;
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

    /// <summary>
    /// Serializable wrapper, so the name Text is set up as a nested field in the inspector.
    /// </summary>
    [System.Serializable]
    class NameText
    {
        public Text Name;
    }

    [SerializeField]
    Image mBlood;
    public Image Blood
    {
        get { return mBlood; }
    }
    /// <summary>
    /// Used directly as the image's fillAmount, where 1 is full.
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

    [SerializeField]
    GameObject m_GProot;
    public GameObject GProot
    {
        get
        {
            return m_GProot;
        }
    }

    [SerializeField]
    Image mShield;
    public Image Shield
    {
        get { return mShield; }
    }
    /// <summary>
    /// Example: 0.3 fills the shield image to 0.3 and activates GProot, while 0 or less deactivates
    /// it.
    /// </summary>
    public float ShieldValue
    {
        set
        {
            if (mShield != null)
            {
                mShield.fillAmount = value;
            }
            if (GProot != null)
            {
                GProot.SetActive(value > 0);
            }
        }
    }
    public Color ShieldColor
    {
        set
        {
            if (mShield != null)
            {
                mShield.color = value;
            }
        }
    }

    /// <summary>
    /// Show and Hide change the object only when its own active flag differs.
    /// </summary>
    public void Show()
    {
        if (!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);
        }
    }
    public void Hide()
    {
        if (this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(false);
        }
    }

    [SerializeField]
    Image mEnemyPointer;
    public Image EnemyPointer
    {
        get { return mEnemyPointer; }
    }
}
