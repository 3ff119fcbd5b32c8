/*
 * Shows two independent kinds of message: a small timed hint and a dialog that blocks the screen,
 * each run by a coroutine. Each kind has one slot. A request made while its slot is busy is stored
 * as an unstarted iterator in a FIFO list. When a coroutine ends, it clears its handle and calls
 * CheckNewTask, which starts the oldest waiting request. ForceCloseHintMsg also drops all waiting
 * hints, while ForceCloseBlockMsg keeps the waiting dialogs so the next one can start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

namespace Ixvirex
{
  public class GameMessageUI : MonoBehaviour
  {
    public enum emGameMsgType { PureMsg, Waiting, OnlyYes, YesOrNo }

    [SerializeField]
    private Image m_HintBG;

    [SerializeField]
    private Text m_HintText;

    [SerializeField]
    private GameObject m_BlockRoot;

    [SerializeField]
    private Text m_BlockTitleText;

    [SerializeField]
    private Text m_BlockContentText;

    [SerializeField]
    private Button m_BlockYesButton;

    [SerializeField]
    private Text m_BlockYesText;

    [SerializeField]
    private Button m_BlockNoButton;

    [SerializeField]
    private Text m_BlockNoText;

    [SerializeField]
    private UltraAnim m_BlockRunningMan;

    /// <summary>
    /// Handles of the running hint and dialog coroutines. Null means the slot is free, which is
    /// what SmallHintMsg, BlockScreenMsg and CheckNewTask test.
    /// </summary>
    Coroutine mSmallMsg;
    Coroutine mBlockMsg;
    /// <summary>
    /// Waiting requests in arrival order. An iterator method runs none of its body until it is
    /// started, so a queued message changes no UI until CheckNewTask starts it.
    /// </summary>
    List<IEnumerator> mSmallMsgList = new List<IEnumerator>();
    List<IEnumerator> mBlockMsgList = new List<IEnumerator>();

    public void SmallHintMsg(string _content, float _waitSec = 3f)
    {
      IEnumerator co_hint = ShowSmallHint_co(_content, _waitSec);
      if (mSmallMsg != null)
      {
        mSmallMsgList.Add(co_hint);
      }
      else
      {
        mSmallMsg = StartCoroutine(co_hint);
      }
    }

    /// <summary>
    /// If the dialog slot is free, the dialog shows at once; otherwise it waits behind earlier
    /// dialogs. _autoCloseSec only matters for PureMsg and Waiting.
    /// </summary>
    public void BlockScreenMsg(emGameMsgType _type, string _title, string _content, string _yesText, UnityAction _yes, string _noText, UnityAction _no, UnityAction _timeOut, float _autoCloseSec = 0f)
    {
      IEnumerator co_block = ShowBlockMsg_co(_type, _title, _content, _yesText, _yes, _noText, _no, _timeOut, _autoCloseSec);
      if (mBlockMsg != null)
      {
        mBlockMsgList.Add(co_block);
      }
      else
      {
        mBlockMsg = StartCoroutine(co_block);
      }
    }

    public void ForceCloseHintMsg()
    {
      if (mSmallMsg != null)
      {
        StopCoroutine(mSmallMsg);
        mSmallMsg = null;
      }
      m_HintBG.gameObject.SetActive(false);
      mSmallMsgList.Clear();
    }

    public void ForceCloseBlockMsg()
    {
      if (mBlockMsg != null)
      {
        StopCoroutine(mBlockMsg);
        mBlockMsg = null;
      }
      m_BlockRoot.SetActive(false);
      // The dialog queue is not cleared, so the next waiting dialog opens right away.
      CheckNewTask();
    }

    IEnumerator ShowSmallHint_co(string _content, float _waitSec)
    {
      m_HintBG.gameObject.SetActive(true);
      DOTween.To(HintBG_Tween, 0, 1, 0.25f);
      while (_waitSec > 0f)
      {
        // A {0} in _content receives the remaining seconds rounded with F0, so 2.6 shows as 3; the
        // write inside the if shows the final 0.
        m_HintText.text = string.Format(_content, _waitSec.ToString("F0"));
        _waitSec -= Time.deltaTime;
        if (_waitSec <= 0f)
        {
          _waitSec = 0f;
          m_HintText.text = string.Format(_content, _waitSec.ToString("F0"));
          break;
        }
        yield return null;
      }

      DOTween.To(HintBG_Tween, 1, 0, 0.2f);
      mSmallMsg = null;
      CheckNewTask();
    }

    IEnumerator ShowBlockMsg_co(emGameMsgType _type, string _title, string _content, string _yesText, UnityAction _yes, string _noText, UnityAction _no, UnityAction _timeOut, float _autoCloseSec)
    {
      // Set by a button click, the auto-close timer or the end of the Waiting countdown. The
      // do/while at the end polls it once per frame before closing the dialog.
      bool isReact = false;

      m_BlockRoot.SetActive(true);
      m_BlockYesButton.onClick.RemoveAllListeners();
      m_BlockNoButton.onClick.RemoveAllListeners();

      bool isOpenRunningMan = _type == emGameMsgType.Waiting;
      if (isOpenRunningMan)
        m_BlockRunningMan.PlaySection("Play", -1);
      else
        m_BlockRunningMan.Stop();

      m_BlockTitleText.text = _title;
      m_BlockContentText.text = _content;
      m_BlockYesText.text = _yesText;
      m_BlockNoText.text = _noText;

      switch (_type)
      {
        case emGameMsgType.PureMsg:
          m_BlockYesButton.gameObject.SetActive(false);
          m_BlockNoButton.gameObject.SetActive(false);

          // With zero, a PureMsg has no buttons and no timer, so it stays open until
          // ForceCloseBlockMsg stops it.
          if (_autoCloseSec != 0)
          {
            yield return new WaitForSeconds(_autoCloseSec);
            if (_timeOut != null)
              _timeOut();
            isReact = true;
          }
          break;

        case emGameMsgType.Waiting:
          m_BlockYesButton.gameObject.SetActive(false);
          m_BlockNoButton.gameObject.SetActive(false);

          // Countdown example: _autoCloseSec 3 gives totalTimes 3, so three, two, one and then
          // zero dots show one second apart. After the zero-dot second, totalTimes becomes -1, the
          // loop breaks and _timeOut runs, about four seconds in all. With zero, _timeOut runs at
          // once.
          string dots = string.Empty;

          int totalTimes = Mathf.FloorToInt(_autoCloseSec);
          for (int i = 0; i < totalTimes; i++)
            dots += ".";

          while (!isReact && _autoCloseSec != 0)
          {
            if (totalTimes < 0)
              break;
            // totalTimes starts at the length of dots and only decreases, so Substring stays in
            // range and removes one dot per pass.
            dots = dots.Substring(0, totalTimes);
            m_BlockContentText.text = string.Format("\n\n\n\n{0}\n{1}", _content, dots);

            yield return new WaitForSeconds(1f);
            totalTimes--;
          }

          if (_timeOut != null)
            _timeOut();
          isReact = true;
          break;

        case emGameMsgType.OnlyYes:
          m_BlockYesButton.gameObject.SetActive(true);
          m_BlockNoButton.gameObject.SetActive(false);
          m_BlockYesButton.onClick.AddListener(() =>
          {
            _yes();
            isReact = true;
          });
          break;

        case emGameMsgType.YesOrNo:
          m_BlockYesButton.gameObject.SetActive(true);
          m_BlockNoButton.gameObject.SetActive(true);
          m_BlockYesButton.onClick.AddListener(() =>
          {
            _yes();
            isReact = true;
          });
          m_BlockNoButton.onClick.AddListener(() =>
          {
            _no();
            isReact = true;
          });
          break;
      }
      // Yields at least one frame even when isReact is already true, so the handle stored by
      // StartCoroutine is in place before this coroutine clears it.
      do
      {
        yield return null;
      } while (!isReact);
      m_BlockRoot.SetActive(false);
      mBlockMsg = null;
      CheckNewTask();
    }

    /// <summary>
    /// Each slot is checked on its own, so a call from either coroutine starts the oldest waiting
    /// request of either kind whose slot is free.
    /// </summary>
    void CheckNewTask()
    {
      if (mSmallMsg == null && mSmallMsgList.Count > 0)
      {
        IEnumerator task = mSmallMsgList[0];
        mSmallMsg = StartCoroutine(task);
        mSmallMsgList.Remove(task);
      }

      if (mBlockMsg == null && mBlockMsgList.Count > 0)
      {
        IEnumerator task = mBlockMsgList[0];
        mBlockMsg = StartCoroutine(task);
        mBlockMsgList.Remove(task);
      }
    }

    /// <summary>
    /// DOTween setter for the vertical scale of the hint background. It returns if the image is
    /// null or destroyed while a tween still runs.
    /// </summary>
    void HintBG_Tween(float _value)
    {
      if (m_HintBG == null) return;
      m_HintBG.rectTransform.localScale = new Vector3(1, _value, 1);
    }
  }
}
