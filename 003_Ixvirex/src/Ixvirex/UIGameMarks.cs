/*
 * Creates and drives small UI marks that follow objects in the world: health bars, lock markers,
 * emotion faces and number counters, all built on UIWorldFollow. GameMarksUI clones a prefab for
 * each kind, places the clone under UIManager's Canvas1 and returns it; callers then set its
 * target and content. UISimpleBlood picks the occlusion layers that UIWorldFollow.Update tests,
 * and UIEmoFace uses the same layers to decide whether to play its sound.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
  public class GameMarksUI : MonoBehaviour
  {
    [SerializeField]
    private UISimpleBlood m_SimpleBlood;

    [SerializeField]
    private UILockMark m_LockMark;

    [SerializeField]
    private UIEmoFace m_EmoFace;

    [SerializeField]
    private UINumberCounter m_Counter;
    public UISimpleBlood CreateBloodUI()
    {
      UISimpleBlood ui = Instantiate(m_SimpleBlood, Vector3.zero, Quaternion.identity) as UISimpleBlood;
      InitMarksUI<UISimpleBlood>(ref ui);
      return ui;
    }

    public UILockMark CreateLockMarkUI()
    {
      UILockMark ui = Instantiate(m_LockMark, Vector3.zero, Quaternion.identity) as UILockMark;
      InitMarksUI<UILockMark>(ref ui);
      return ui;
    }

    public UIEmoFace CreateEmoFaceUI()
    {
      UIEmoFace ui = Instantiate(m_EmoFace, Vector3.zero, Quaternion.identity) as UIEmoFace;
      InitMarksUI<UIEmoFace>(ref ui);
      return ui;
    }

    public UINumberCounter CreateCounterUI()
    {
      UINumberCounter ui = Instantiate(m_Counter, Vector3.zero, Quaternion.identity) as UINumberCounter;
      InitMarksUI<UINumberCounter>(ref ui);
      return ui;
    }

    /// <summary>
    /// By default SetParent keeps world position, rotation and scale, which changes localScale, so
    /// the scale is reset to one. SetAsFirstSibling draws the mark behind the later children of
    /// Canvas1.
    /// </summary>
    void InitMarksUI<T>(ref T _ui)
      where T : UIWorldFollow
    {
      _ui.transform.SetParent(UIManager.Instance.Canvas1.transform);
      _ui.transform.SetAsFirstSibling();
      _ui.GetComponent<RectTransform>().localScale = Vector3.one;
    }
  }

  public class UIEmoFace : UIWorldFollow
  {
    [SerializeField]
    private UltraAnim[] m_UltraAnim;

    /// <summary>
    /// _type is an index into m_UltraAnim: that animation plays and every other one stops. An index
    /// outside the array stops them all.
    /// </summary>
    public void PlayerEmotion(int _type)
    {
      for (int i = 0; i < m_UltraAnim.Length; i++)
      {
        m_UltraAnim[i].SetNativeSize();
        if (i == _type)
        {
          m_UltraAnim[i].PlaySection("play", 0);
        }
        else
        {
          m_UltraAnim[i].Stop();
        }
      }
      if (mFollowTrans == null) return;
      if (mWatchTrans == null) return;
      if (Physics.Linecast(mWatchTrans.position, mFollowTrans.position, mObstacleLayer)) return;//如果和该玩家之间有障碍物 就不发信息
      // For example, _type 2 plays Emo_2 at the position of the followed object.
      string soundName = string.Format("Emo_{0}", _type);
      AudioMixerManager.Instance.PlaySound(mFollowTrans.position, null, soundName, "sound/game_sound", "sound", false, false);
    }
  }

  public class UILockMark : UIWorldFollow
  {
    /// <summary>
    /// Remembers the previous target, so gameObject.SetActive runs only when the target changes:
    /// null hides the mark and a new non-null target shows it. Unlike the base method, this
    /// override does not move the mark off screen.
    /// </summary>
    Transform mLastFollowTrans;
    public override void SetFollowTrans(Transform _trans)
    {
      mFollowTrans = _trans;
      if (mFollowTrans != mLastFollowTrans)
      {
        gameObject.SetActive(mFollowTrans != null);
      }
      mLastFollowTrans = mFollowTrans;
    }
  }

  public class UINumberCounter : UIWorldFollow
  {
    [SerializeField]
    private List<Image> m_NumberImage;

    /// <summary>
    /// Returns when the digit list is unassigned; otherwise UIManager.SetSpriteInt fills the images
    /// from _number.
    /// </summary>
    public void SetNumber(int _number)
    {
      if (m_NumberImage == null)
      {
        return;
      }

      UIManager.Instance.SetSpriteInt(_number, m_NumberImage, true);
    }
  }

  public class UISimpleBlood : UIWorldFollow
  {
    public enum emBloodType { Simple, PlayerTeam, EnemyTeam }
    public const float SIMPLE_HEIGHT = 20f;
    public const float SIMPLE_WIDTH = 120f;
    public const float PLAYER_HEIGHT = 12f;
    public const float PLAYER_WIDTH = 150f;
    [SerializeField]
    private Image m_BloodBG;

    [SerializeField]
    private Image m_BloodBar;

    [SerializeField]
    private Text m_BloodName;

    [SerializeField]
    private Image m_Pointer;

    /// <summary>
    /// Used for both the bar and the name label, green for teammates and red for enemies.
    /// </summary>
    private Color mPlayerTeamColor = new Color(0.3f, 1f, 0.4f);
    private Color mEnemyTeamColor = Color.red;

    public void SetHP(float _ratio)
    {
      if (m_BloodBar == null)
      {
        return;
      }
      // Unity clamps Image.fillAmount to 0..1, so ratios outside that range show an empty or full
      // bar.
      m_BloodBar.fillAmount = _ratio;
    }

    public void SetBloodColor(Color _color)
    {
      m_BloodBar.color = _color;
    }

    /// <summary>
    /// Team types show the name and use a 150x12 bar inside a 153x15 background, and only the enemy
    /// type shows the pointer. Simple hides the name and pointer and uses a 120x20 bar inside
    /// 123x23. Teammates use LayerManager.NothingLayer for occlusion checks, while the other types
    /// use ObstacleLayer. The name text is set for every type, even when its label is hidden.
    /// </summary>
    public void SetBloodType(emBloodType _type, string _name = "")
    {
      switch (_type)
      {
        case emBloodType.PlayerTeam:
          m_BloodName.gameObject.SetActive(true);
          m_BloodBar.color = m_BloodName.color = mPlayerTeamColor;
          m_Pointer.gameObject.SetActive(false);

          m_BloodBar.rectTransform.SetHeight(PLAYER_HEIGHT);
          m_BloodBar.rectTransform.SetWidth(PLAYER_WIDTH);
          m_BloodBG.rectTransform.SetHeight(15f);
          m_BloodBG.rectTransform.SetWidth(153f);
          mObstacleLayer = LayerManager.NothingLayer;
          break;

        case emBloodType.EnemyTeam:
          m_BloodName.gameObject.SetActive(true);
          m_BloodBar.color = m_BloodName.color = mEnemyTeamColor;
          m_Pointer.gameObject.SetActive(true);

          m_BloodBar.rectTransform.SetHeight(PLAYER_HEIGHT);
          m_BloodBar.rectTransform.SetWidth(PLAYER_WIDTH);
          m_BloodBG.rectTransform.SetHeight(15f);
          m_BloodBG.rectTransform.SetWidth(153f);
          mObstacleLayer = LayerManager.ObstacleLayer;
          break;

        case emBloodType.Simple:
          m_BloodName.gameObject.SetActive(false);
          m_Pointer.gameObject.SetActive(false);
          m_BloodBar.rectTransform.SetHeight(SIMPLE_HEIGHT);
          m_BloodBar.rectTransform.SetWidth(SIMPLE_WIDTH);
          m_BloodBG.rectTransform.SetHeight(23f);
          m_BloodBG.rectTransform.SetWidth(123f);
          mObstacleLayer = LayerManager.ObstacleLayer;
          break;

        default:
          break;
      }
      m_BloodName.text = _name;
    }
  }
}
