/*
 * Plays a kill-count popup: a background bar stretches out, up to three digit images shrink from
 * double size, and an optional headshot animation and a voice line play. Kills come from
 * CharacterStatus.Event_UserKillSomeone or from direct ShowKillCount calls, and all of them reuse
 * one DOTween sequence. While that sequence or the assist panel is playing, new kills go into a
 * UIMsgQueue. When the sequence completes, it hides the digits and replays the oldest stored
 * message, either as another kill popup or through the assist panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using Ixvirex.UI.Game;

namespace Ixvirex
{
  [AddComponentMenu("GunsRush/UI/Game/KillCount/KillCountPanel")]
  public class KillCountPanel : MonoBehaviour
  {
    private const float KILL_COUNT_DURATION = 1.2f;

    [SerializeField]
    private Sprite[] m_KillCountSprites;

    [SerializeField]
    private Image m_BackgroundImage;

    [SerializeField]
    private RectTransform m_KillCountTransform;

    [SerializeField]
    private CanvasGroup m_KillCountCanvasGroup;

    [SerializeField]
    private Image[] m_KillCountImages;
    [SerializeField]
    private Image m_KillImage; 

    [SerializeField]
    private AssistCountPanel m_AssistPanel;

    [SerializeField]
    private UltraAnim m_HeadShot;
    public UIMsgQueue MsgQueue { get; private set; }

    Sequence mShowTween;
    Vector3 mForBackgroundScale = Vector3.one;
    public bool IsPlaying
    {
      get { return mShowTween.IsPlaying(); }
    }

    void Awake()
    {
      // The three tweens start together. The background x-scale goes 0 to 1 in 0.1 s, and the
      // digit scale goes 2 to 1 in 0.2 s. The third tween has a setter that does nothing and only
      // fixes the sequence length at KILL_COUNT_DURATION.
      Tween mLeftPlayerTween = DOTween.To(BackgroundShowTween_Execute, 0f, 1f, 0.1f);
      Tween mLeftClanTween = DOTween.To(KillCountShowTween_Execute, 0f, 1f, 0.2f).SetEase(Ease.InOutBack);
      Tween mRightPlayerTween = DOTween.To(AllLength, 0f, 1f, KILL_COUNT_DURATION);
      mShowTween = DOTween.Sequence();
      mShowTween.Append(mLeftPlayerTween);
      mShowTween.Join(mLeftClanTween);
      mShowTween.Join(mRightPlayerTween);
      mShowTween.OnPlay(ShowTween_Started).OnComplete(ShowTween_Completed);
      // Kept alive and paused, so ShowKillCount can Restart the same sequence for every popup.
      mShowTween.SetAutoKill(false);
      mShowTween.Pause();
      m_BackgroundImage.enabled = false;
      m_KillCountCanvasGroup.alpha = 0f;
      MsgQueue = new UIMsgQueue();
      // The event is static, so OnDestroy must unsubscribe or the event would keep calling this
      // destroyed component.
      CharacterStatus.Event_UserKillSomeone += ShowKillCount;
    }

    void OnDestroy()
    {
      CharacterStatus.Event_UserKillSomeone -= ShowKillCount;
      mShowTween.Kill();
      mShowTween = null;
    }

    void BackgroundShowTween_Execute(float value)
    {
      mForBackgroundScale.x = value;
      m_BackgroundImage.rectTransform.localScale = mForBackgroundScale;
    }

    void KillCountShowTween_Execute(float value)
    {
      // A value of 0 gives scale 2 and a value of 1 gives scale 1. Ease.InOutBack can push value
      // slightly outside 0..1, which gives a small overshoot.
      float nowScale = 1f + 1f * (1f - value);
      m_KillImage.rectTransform.localScale = Vector3.one * nowScale;
      for (int i = 0; i < m_KillCountImages.Length; i++)
      {
        m_KillCountImages[i].rectTransform.localScale = Vector3.one * nowScale;
      }
    }

    void AllLength(float value) { }

    /// <summary>
    /// Resets the starting state: the background is collapsed and visible, the digits are at double
    /// size and fully opaque, and the panel is centred.
    /// </summary>
    void ShowTween_Started()
    {
      mForBackgroundScale.x = 0f;
      m_BackgroundImage.rectTransform.localScale = mForBackgroundScale;
      m_BackgroundImage.enabled = true;
      m_BackgroundImage.color = Color.white;

      m_KillImage.rectTransform.localScale = Vector3.one * 2f;
      for (int i = 0; i < m_KillCountImages.Length; i++)
      {
        m_KillCountImages[i].rectTransform.localScale = Vector3.one * 2f;
      }

      m_KillCountCanvasGroup.alpha = 1f;
      m_KillCountTransform.anchoredPosition = Vector2.zero;
    }

    void ShowTween_Completed()
    {
      m_KillCountCanvasGroup.alpha = 0f;
      // IsShowingMsg only means the queue is non-empty. Checking it keeps Pop from throwing on an
      // empty Queue.
      if (!MsgQueue.IsShowingMsg)
      {
        return;
      }
      UIMessage msg = MsgQueue.Pop();
      switch (msg.Type)
      {
        case MsgType.Kill:
          ShowKillCount(msg.Count, msg.HeadShot);
          break;

        case MsgType.Assist:
          m_AssistPanel.ShowAssistCount();
          break;
      }
    }

    public void ShowKillCount(int _count, bool _headShot)
    {
      if (_count <= 0)
      {
        return;
      }
      // Only three digit images hold the value, so counts above 999 are shown as 999.
      if (_count > 999)
        _count = 999;

      // The count and headshot flag are stored in MsgQueue so they can be replayed later instead
      // of interrupting the running popup.
      if (mShowTween.IsPlaying() || m_AssistPanel.IsPlaying)
      {
        MsgQueue.Enqueue(MsgType.Kill, _count, _headShot);
        return;
      }
      if (_headShot)
        m_HeadShot.PlaySection("play", 0);

      SetDigitSprite(_count);
      mShowTween.Restart();

      PlayKillSound(_count, _headShot);
    }

    /// <summary>
    /// m_KillCountImages[0], [1] and [2] hold ones, tens and hundreds, and m_KillCountSprites is
    /// indexed by digit value. For 307 the digits are 7, 0 and 3, and the tens image stays visible
    /// because hundreds is non-zero. For 45 the digits are 5, 4 and 0, and the hundreds image is
    /// hidden. Leading zeros are hidden; the ones image is always set.
    /// </summary>
    private void SetDigitSprite(int count)
    {
      int ones = count % 10; count -= ones;
      int tens = count % 100; count -= tens;
      tens /= 10; int hundreds = count / 100;

      if (hundreds == 0)
      { if (m_KillCountImages[2].gameObject.activeSelf) m_KillCountImages[2].gameObject.SetActive(false); }
      else
      {
        if (!m_KillCountImages[2].gameObject.activeSelf) m_KillCountImages[2].gameObject.SetActive(true);
        m_KillCountImages[2].sprite = m_KillCountSprites[hundreds];
      }
      if (tens == 0 && hundreds == 0) { if (m_KillCountImages[1].gameObject.activeSelf) m_KillCountImages[1].gameObject.SetActive(false); }
      else
      {
        if (!m_KillCountImages[1].gameObject.activeSelf) m_KillCountImages[1].gameObject.SetActive(true);
        m_KillCountImages[1].sprite = m_KillCountSprites[tens];
      }
      m_KillCountImages[0].sprite = m_KillCountSprites[ones];
    }

    void PlayKillSound(int _count, bool _headShot)
    {
      if (AudioMixerManager.Instance == null)
        return;

      string sound_name = string.Empty;
      // A headshot always plays head_shot. Otherwise counts 1 to 4 each pick their own line, and 5
      // or more share 5kill.
      if (_headShot)
        sound_name = "head_shot";
      else
      {
        switch (_count)
        {
          case 1:
            sound_name = "1kill";
            break;
          case 2:
            sound_name = "2kill";
            break;
          case 3:
            sound_name = "3kill";
            break;
          case 4:
            sound_name = "4kill";
            break;
          default:
            sound_name = "5kill";
            break;
        }
      }
      AudioMixerManager.Instance.PlaySound(Vector3.zero, null, sound_name, "sound/game_sound", "voice", false, false);
    }
  } 
}

namespace Ixvirex.UI.Game
{
  /// <summary>
  /// FIFO of pending popups. Callers must check IsShowingMsg or Count before Pop, because
  /// Queue.Dequeue throws on an empty queue.
  /// </summary>
  public class UIMsgQueue
  {
    Queue<UIMessage> mQueue = new Queue<UIMessage>();

    public bool IsShowingMsg
    {
      get { return mQueue.Count > 0; }
    }

    public int Count
    {
      get { return mQueue.Count; }
    }

    public void Enqueue(MsgType _type, int _count, bool _headShot)
    {
      UIMessage msg = new UIMessage();
      msg.Type = _type;
      msg.Count = _count;
      msg.HeadShot = _headShot;
      mQueue.Enqueue(msg);
    }

    public UIMessage Pop()
    {
      return mQueue.Dequeue();
    }

    public void Clear()
    {
      mQueue.Clear();
    }
  }
}
