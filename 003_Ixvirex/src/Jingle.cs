/*
 * Plays the startup splash and carries it across the scene change. Awake builds paused tweens for
 * the logo and star animation and for the exit slide. Start plays the animation after 0.5 s, and
 * its start triggers the jingle audio. When the animation finishes, the VersionVerify scene loads
 * in the background. The exit slide waits for the remaining music time, then resolution settings
 * are refreshed and the object destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using Ixvirex;

public class Jingle : MonoBehaviour
{
    private const string NEXT_SCENE = "VersionVerify";

    [SerializeField]
    private Image m_BackgroundImage;

    [SerializeField]
    private Image m_LogoImage;

    [SerializeField]
    private Image m_StarImage;

    [SerializeField]
    private AudioSource m_JingleAudio;

    private Sequence mJingleTween;
    private Tween mLeaveTween;
    private float mElaspedTime;

    void Awake()
    {
        // 設為不會刪除，以避免從Login切換到Lobby場景時被刪除
        DontDestroyOnLoad(gameObject);

        mJingleTween = DOTween.Sequence();
        Sequence _seqScale = DOTween.Sequence();
        _seqScale.Append(m_LogoImage.rectTransform.DOScale(new Vector3(1.2f, 1.2f, 1), 0.6f));
        _seqScale.Append(m_LogoImage.rectTransform.DOScale(Vector3.one, 0.6f));
        Sequence _seqStarScale = DOTween.Sequence();
        _seqStarScale.Append(m_StarImage.rectTransform.DOScale(new Vector3(2f, 2f, 1), 0.6f));
        _seqStarScale.Append(m_StarImage.rectTransform.DOScale(new Vector3(0.2f, 0.2f, 1), 0.6f));
        // After a 0.6 s pause, the logo pulses to 1.2 and back over 1.2 s. At the same time the
        // star scales to 2 then 0.2 and rotates -80 degrees.
        mJingleTween.AppendInterval(0.6f);
        mJingleTween.Append(_seqScale);
        mJingleTween.Join(_seqStarScale);
        mJingleTween.Join(m_StarImage.rectTransform.DORotate(new Vector3(0, 0, -80), 1.2f, RotateMode.LocalAxisAdd));
        mJingleTween.OnPlay(JingleTween_Started);
        // The sequence stays paused until Start or PlayJingle plays it.
        mJingleTween.Pause();
        mJingleTween.OnComplete(JingleTween_Completed);

        // The exit tween slides the background up to y 768 over 1.6 s after a 0.6 s delay, with a
        // quintic ease-in.
        mLeaveTween = m_BackgroundImage.rectTransform.DOAnchorPos(new Vector2(0, 768), 1.6f, false);
        mLeaveTween.SetEase(Ease.InQuint);
        mLeaveTween.SetDelay(0.6f);
        mLeaveTween.Pause();
        mLeaveTween.OnComplete(LeaveTween_Completed);

        // This holds the start timestamp for now; LoadNextScene later reuses the field for the
        // remaining wait.
        mElaspedTime = Time.realtimeSinceStartup;
    }

    IEnumerator Start()
    {
        yield return new WaitForSeconds(0.5f);
        mJingleTween.Play();
    }

    IEnumerator LoadNextScene()
    {
        AsyncOperation _op = Application.LoadLevelAsync(NEXT_SCENE);
        _op.allowSceneActivation = false;
        do
        {
            yield return null;
        } while (_op.progress < 0.8f);
        _op.allowSceneActivation = true;
        yield return _op;

        // 計算剩餘的音樂時間
        mElaspedTime = m_JingleAudio.clip.length - (Time.realtimeSinceStartup - mElaspedTime);
        mElaspedTime -= 3.5f;
        // If no time is left, the exit slide starts at once.
        if (mElaspedTime > float.Epsilon)
        {
            yield return new WaitForSeconds(mElaspedTime);
        }

        mLeaveTween.Play();
    }

    void JingleTween_Started()
    {
        m_JingleAudio.Play();
    }

    void JingleTween_Completed()
    {
        StartCoroutine(LoadNextScene());
    }

    void LeaveTween_Completed()
    {
        SystemSettings.RefreshResolution();
        // Destroying the object ends the splash that DontDestroyOnLoad kept alive.
        Destroy(gameObject);
    }

    public void PlayJingle()
    {
        mJingleTween.Play();
    }
}
