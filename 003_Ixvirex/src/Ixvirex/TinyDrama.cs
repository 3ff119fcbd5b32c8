/*
 * Plays a short dialogue scene on a UI canvas. A JSON script is looked up by scene key, and each
 * entry is a ["talk", [who, point, pic, content]] command. The commands run one after another
 * between an opening and a closing animation. There are three speaker slots (left, right and
 * aside); each can show a portrait, a name sprite and typed-out text. The slot that is speaking is
 * faded in and the other slots are faded out. Two flags shared by the coroutines set the pacing:
 * mConfirm ends the current typing or wait, and mSkip stops the rest of the run. Awake must run
 * before any Go_co call, because Awake registers the slots and binds the buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Text;

namespace Ixvirex
{
    public class TinyDrama : MonoBehaviour
    {
        /// <summary>
        /// The integer values match the point field of a talk command: 1 is Left, 2 is Right and 3
        /// is Aside. No command case handles 0 (None).
        /// </summary>
        public enum TalkingPoint
        {
            None,
            Left,
            Right,
            Aside
        }

        [SerializeField]
        private CanvasGroup m_RootCanvas;

        [SerializeField]
        private Sets m_Sets;

        [SerializeField]
        private Button m_SkipBtn;

        [SerializeField]
        private Button m_ConfirmButton;

        [SerializeField]
        private Image m_BgImg;

        [SerializeField]
        private RectTransform m_UpperBgRT;

        [SerializeField]
        private RectTransform m_BottomBgRT;

        /// <summary>
        /// Holds the three slots in the order Awake adds them, and Highlight walks this list.
        /// </summary>
        private PicControl mPicControl = new PicControl();

        /// <summary>
        /// Set by the skip button or the K key. It is checked before each command, after typing,
        /// and while waiting for input. It is reset to false at the start of each run.
        /// </summary>
        private bool mSkip;

        /// <summary>
        /// Set by the confirm button, keypad Enter or skip. Cmd_Talk clears it before typing starts
        /// and again before waiting, so each click advances only one step.
        /// </summary>
        private bool mConfirm;

        /// <summary>
        /// The slot of the line now playing. ContentAni_co writes the typed text into its Content.
        /// </summary>
        private Set mCurrentSet;

        #region For test
        /// <summary>
        /// Filled by Test_co with keys "0", "1", and so on. ContentAni_co reads it instead of
        /// localization when the prefix is empty.
        /// </summary>
        Dictionary<string, string> mContentMappingForTest = new Dictionary<string, string>();
        #endregion

        private void Awake()
        {
            this.mPicControl.Add(this.m_Sets.Left);
            this.mPicControl.Add(this.m_Sets.Right);
            this.mPicControl.Add(this.m_Sets.Aside);
            // Passing null fades out every registered slot, because no slot equals null.
            this.mPicControl.Highlight(null);

            // Each slot needs a MonoBehaviour to run its portrait-loading coroutines.
            this.m_Sets.Left.Init(this);
            this.m_Sets.Right.Init(this);
            this.m_Sets.Aside.Init(this);

            this.m_ConfirmButton.onClick.AddListener(OnConfirmBtnClick);

            this.m_SkipBtn.onClick.AddListener(OnSkipBtnClick);
            // The canvas stays hidden until a run calls SwitchUI(true).
            this.SwitchUI(false);
        }

        private void SwitchUI(bool _active)
        {
            this.m_RootCanvas.SetActiveWithAlpha(_active);
        }

        private void OnConfirmBtnClick()
        {
            if (!this.mConfirm)
            {
                this.mConfirm = true;
            }
        }


        /// <summary>
        /// 略過
        /// </summary>
        private void OnSkipBtnClick()
        {
            // Setting mConfirm as well ends any typing or waiting at once, so the command loop
            // soon reaches its mSkip check.
            this.mSkip = true;
            this.mConfirm = true;
        }


        /// <summary>
        /// K triggers skip only while mSkip is false. Keypad Enter is read only after skip is set,
        /// and only while mConfirm is false.
        /// </summary>
        private void Update()
        {
            if (this.mSkip == false)
            {
                if (Input.GetKeyDown(KeyCode.K))
                {
                    this.OnSkipBtnClick();
                }
            }
            else
            {
                if (this.mConfirm == false)
                {
                    if (Input.GetKeyDown(KeyCode.KeypadEnter))
                    {
                        this.OnConfirmBtnClick();
                    }
                }
            }
        }

        /// <summary>
        /// First starts the asset systems, then plays the commands stored under _targetScene. If
        /// the mapping array is non-empty, the prefix is set to null, so the text comes from the
        /// test mapping. Otherwise the script's own prefix is used for localization.
        /// </summary>
        public IEnumerator Test_co(string _script, string _targetScene, string _contentMappingJson)
        {
            Undead.Init();
            AssetMan.Init();
            AssetMan.UseLocalFolder(false, false);

            yield return AssetMapping.Init();
            SpriteSheet.LoadFromResource("SpriteSheets/Shared");

            Hashtable ht = MiniJSON.ToHashtable(_script);
            string prefix = ht.GetString("prefix");
            ArrayList sceneCmds = ht.GetArrayList(_targetScene);

            this.mContentMappingForTest.Clear();
            ArrayList mappingArr = MiniJSON.ToArrayList(_contentMappingJson);
            if (mappingArr != null && mappingArr.Count > 0) {
                this.mContentMappingForTest = new Dictionary<string, string>();
                for (int i = 0; i < mappingArr.Count; i++) {
                    // Entry i is stored under the key i as text. For example, a talk command whose
                    // content is "2" shows the third string of the array.
                    this.mContentMappingForTest[i.ToString()] = mappingArr.GetString(i);
                }
                prefix = null;
            }

            yield return this.StartCoroutine(this.Go_co(sceneCmds, prefix, null));
        }

        /// <summary>
        /// 開始劇情演出
        /// </summary>
        /// <param name="_json">集合劇情資訊的JSON字串.</param>
        /// <param name="_cutName">場景key名稱.</param>
        public IEnumerator Go_co(string _json, string _cutName, ArrayList _args = null)
        {
            // Waits one frame, then checks three things: the JSON must parse, the key must hold at
            // least one command, and the prefix must be non-empty. If any check fails, it logs an
            // error and ends before the UI is shown.
            yield return null;

            Hashtable ht = MiniJSON.ToHashtable(_json);
            if (ht == null) {
                LoggerBase<Fred>.Error("錯誤的JSON內容<主腳本>.");
                yield break;
            }

            ArrayList scriptArr = ht.GetArrayList(_cutName);

            string prefix = ht.GetString("prefix");

            if (scriptArr == null || scriptArr.Count < 1) {
                LoggerBase<Fred>.Error("錯誤的JSON內容<副腳本>.");
                yield break;
            }

            if (string.IsNullOrEmpty(prefix)) {
                LoggerBase<Fred>.Error("prefix is null/empty.");
                yield break;
            }

            yield return this.StartCoroutine(this.Go_co(scriptArr, prefix, _args));
        }

        /// <summary>
        /// Shows the UI and plays the opening animation. It then runs each command in turn, waiting
        /// for each one to finish. The closing animation runs and the UI is hidden even when the
        /// run is skipped or the script is empty.
        /// </summary>
        public IEnumerator Go_co(ArrayList _script, string _prefix, ArrayList _args = null)
        {
            yield return null;

            // Resets the skip flag so that a skip from the previous run does not end this one at
            // once.
            this.mSkip = false;
            this.SwitchUI(true);

            yield return this.StartCoroutine(this.StartAnimation_co());

            if (_script != null && _script.Count > 0) {
                for (int i = 0; i < _script.Count; i++) {
                    // Skip is checked before each command. Breaking out still runs the closing
                    // animation below.
                    if (this.mSkip) {
                        break;
                    }

                    ArrayList cmdData = _script.GetArrayList(i);
                    // Row i of _args supplies the format arguments for command i.
                    string[] cmdArgs = this.GetArgs(i, _args);
                    yield return this.StartCoroutine(this.HandleCmd_co(cmdData, _prefix, cmdArgs));
                }
            }

            yield return this.StartCoroutine(this.EnddingAnimation_co());
            this.SwitchUI(false);
        }

        private string[] GetArgs(int _index, ArrayList _args)
        {
            // Returns an empty array when there is no row for this index. For example, with 2 rows
            // and index 2, the check 2+1 > 2 is true, so the result is empty.
            if (_args == null || _args.Count == 0 || _index + 1 > _args.Count) {
                return new string[0] { };
            }

            ArrayList arr = new ArrayList();
            arr = _args[_index] as ArrayList;
            return arr.ToStringArray();
        }

        private IEnumerator HandleCmd_co(ArrayList _cmdData, string _prefix, params string[] _args)
        {
            // A command must be exactly [name, argsArray].
            if (_cmdData == null || _cmdData.Count != 2) {
                LoggerBase<Fred>.Error("錯誤的指令(tiny drama)");
                yield break;
            }
            string cmd = _cmdData.GetString(0);
            ArrayList args = _cmdData.GetArrayList(1);

            // Only "talk" is handled, so a command with any other name finishes at once without
            // effect.
            switch (cmd) {
                case "talk":
                    // The arguments are in the order: speaker name, talking point as an integer,
                    // portrait name, content key.
                    if (args != null && args.Count == 4) {
                        string who = args.GetString(0);
                        int point = args.GetInt(1);
                        string pic = args.GetString(2);
                        string content = args.GetString(3);

                        var talk = new Cmd_Talk(this, who, point, pic, content, _prefix, _args);
                        yield return this.StartCoroutine(talk.Go_co());
                    } else {
                        LoggerBase<Fred>.Error("talk's args error.");
                    }
                    break;
            }
        }

        #region 劇情起始收尾
        /// <summary>
        /// Fades the backdrop from clear to half-transparent black over 0.3 s. Then it widens both
        /// bars from a size offset of -1800 to 0 over 0.5 s. It waits only on the upper bar,
        /// because both bars use the same duration and ease.
        /// </summary>
        private IEnumerator StartAnimation_co()
        {
            this.m_UpperBgRT.gameObject.SetActive(false);
            this.m_BottomBgRT.gameObject.SetActive(false);
            this.m_SkipBtn.gameObject.SetActive(true);

            this.m_BgImg.color = new Color(0f, 0f, 0f, 0f);
            Tweener t = this.m_BgImg.DOColor(new Color(0f, 0f, 0f, 0.5f), 0.3f);
            yield return t.WaitForCompletion();

            this.m_UpperBgRT.gameObject.SetActive(true);
            this.m_BottomBgRT.gameObject.SetActive(true);

            Vector2 sizeCovered = new Vector2(-1800f, 160f);
            this.m_UpperBgRT.sizeDelta = this.m_BottomBgRT.sizeDelta = sizeCovered;

            Tweener uT = this.m_UpperBgRT.DOSizeDelta(new Vector2(0f, 160f), 0.5f);
            Tweener bT = this.m_BottomBgRT.DOSizeDelta(new Vector2(0f, 160f), 0.5f);
            uT.SetEase(Ease.OutQuad);
            bT.SetEase(Ease.OutQuad);
            yield return uT.WaitForCompletion();
        }

        /// <summary>
        /// Hides the skip button and starts all three slot closes without waiting for them. Their
        /// 0.2 s fades finish within the 0.5 s bar shrink. The bars then hide and the backdrop
        /// fades back to clear.
        /// </summary>
        private IEnumerator EnddingAnimation_co()
        {
            this.m_SkipBtn.gameObject.SetActive(false);
            this.StartCoroutine(this.m_Sets.Left.Close_co());
            this.StartCoroutine(this.m_Sets.Right.Close_co());
            this.StartCoroutine(this.m_Sets.Aside.Close_co());

            Tweener uT = this.m_UpperBgRT.DOSizeDelta(new Vector2(-1800f, 160f), 0.5f);
            Tweener bT = this.m_BottomBgRT.DOSizeDelta(new Vector2(-1800f, 160f), 0.5f);
            uT.SetEase(Ease.InQuad);
            bT.SetEase(Ease.InQuad);
            yield return uT.WaitForCompletion();

            this.m_UpperBgRT.gameObject.SetActive(false);
            this.m_BottomBgRT.gameObject.SetActive(false);

            Tweener t = this.m_BgImg.DOColor(new Color(0f, 0f, 0f, 0f), 0.3f);
            yield return t.WaitForCompletion();
        }
        #endregion 劇情起始收尾

        #region Sets
        /// <summary>
        /// The three slots assigned in the inspector; Awake and Cmd_Talk reach them through this
        /// holder.
        /// </summary>
        [System.Serializable]
        private class Sets
        {
            public Set Left;
            public Set Right;
            public Set Aside;
        }

        /// <summary>
        /// One speaker slot: backdrop, portrait, name sprite and text. Cmd_Talk fills it and
        /// PicControl fades it in or out.
        /// </summary>
        [System.Serializable]
        public class Set
        {
            private const float FADE_DURATION = 0.5f;

            /// <summary>
            /// Replaced by SetData on each line. Left and Right show a portrait and a name and are
            /// dimmed when they lose focus. Any other value hides the portrait and toggles the root
            /// alpha instead.
            /// </summary>
            public TalkingPoint Point;

            /// <summary>
            /// 背景圖
            /// </summary>
            public CanvasGroup RootGroup;

            /// <summary>
            /// 角色圖
            /// </summary>
            public RawImage Character;

            /// <summary>
            /// 說話的內容
            /// </summary>
            public Text Content;

            /// <summary>
            /// Sophie,Dogdog
            /// </summary>
            public Image Name;

            /// <summary>
            /// The graphics that are tinted white when the slot gains focus and gray when it loses
            /// focus.
            /// </summary>
            public Graphic[] Targets;

            public RectTransform BgRT;

            /// <summary>
            /// When true, every target is tinted. When false, only Character is tinted, and the
            /// other targets are switched on or off.
            /// </summary>
            private bool mFadeInout = true;

            private MonoBehaviour mMono;

            /// <summary>
            /// The portrait load in progress. It is cleared when the load finishes or is stopped.
            /// </summary>
            private Coroutine mLoadImgCo;

            /// <summary>
            /// The last portrait path loaded, so a repeat of the same path reuses the current
            /// texture instead of loading again.
            /// </summary>
            private string mCachedPath;

            public void Init(MonoBehaviour _mono)
            {
                this.mMono = _mono;
            }

            /// <summary>
            /// Point is set first because SetName and SetPic both branch on it.
            /// </summary>
            public void SetData(TalkingPoint _point, string _picPath, string _who)
            {
                this.Point = _point;
                this.SetName(_who);
                this.SetPic(_picPath);
            }

            /// <summary>
            /// An aside slot is shown by setting its root alpha to 1. Left and Right slots keep
            /// their root alpha and only brighten their targets to white over 0.5 s. The slot is
            /// opened if its backdrop is inactive, for example after Close_co.
            /// </summary>
            public void Fadein()
            {
                if (this.Targets == null) return;

                switch (this.Point) {
                    case TalkingPoint.Left:
                    case TalkingPoint.Right:
                        break;
                    default:
                        this.RootGroup.alpha = 1f;
                        break;
                }

                for (int i = 0; i < this.Targets.Length; i++) {
                    Graphic target = this.Targets[i];
                    if (this.mFadeInout || target == this.Character)
                        target.DOColor(Color.white, FADE_DURATION);
                    else {
                        target.enabled = true;
                    }
                }

                if (this.BgRT.gameObject.activeInHierarchy == false)
                    this.Open();
            }

            /// <summary>
            /// Left and Right slots dim their targets to gray over 0.25 s. Any other point hides
            /// the whole slot by setting its root alpha to 0.
            /// </summary>
            public void Fadeout()
            {
                if (this.Targets == null) return;

                switch (this.Point) {
                    case TalkingPoint.Left:
                    case TalkingPoint.Right:
                        for (int i = 0; i < this.Targets.Length; i++) {
                            Graphic target = this.Targets[i];
                            if (this.mFadeInout || target == this.Character)
                                target.DOColor(Color.gray, FADE_DURATION * 0.5f);
                            else {
                                target.enabled = false;
                            }
                        }
                        break;
                    default:
                        this.RootGroup.alpha = 0f;
                        break;
                }
            }

            /// <summary>
            /// Stops any earlier load first, so a slow old load cannot replace the new portrait
            /// when it finishes.
            /// </summary>
            private void SetPic(string _path)
            {
                this.StopSetPic();
                this.mLoadImgCo = this.mMono.StartCoroutine(this.SetPic_co(_path));
            }

            /// <summary>
            /// There are three cases. An empty path gives null, which hides the portrait. A new
            /// path clears the image, loads the icon from the bundle and caches the path. The same
            /// path as last time reuses the texture already shown.
            /// </summary>
            private IEnumerator SetPic_co(string _path)
            {
                yield return null;

                Texture tex = null;
                if (string.IsNullOrEmpty(_path)) {
                    tex = null;
                } else if (_path.Equals(this.mCachedPath) == false) {
                    // Clears the old portrait while the new one loads, so the wrong face is not
                    // shown meanwhile.
                    this.SetPicToRawImg(null);

                    var loadUnit = AssetManUtility.LoadIconFromBundle(_path);
                    yield return loadUnit.Wait();

                    tex = loadUnit.Texture;
                    this.mCachedPath = _path;
                } else {
                    tex = this.Character == null ? null : this.Character.texture;
                }
                this.SetPicToRawImg(tex);
                this.mLoadImgCo = null;
            }

            private void StopSetPic()
            {
                if (this.mLoadImgCo != null) {
                    if (this.mMono != null) {
                        this.mMono.StopCoroutine(this.mLoadImgCo);
                    }
                    this.mLoadImgCo = null;
                }
            }

            /// <summary>
            /// Only Left and Right slots show a portrait, and a null texture hides it. An aside
            /// slot always hides its portrait.
            /// </summary>
            private void SetPicToRawImg(Texture _rolePic)
            {
                if (this.Character == null) return;

                switch (this.Point) {
                    case TalkingPoint.Left:
                    case TalkingPoint.Right:
                        if (_rolePic == null) {
                            this.Character.enabled = false;
                        } else {
                            this.Character.enabled = true;
                            this.Character.texture = _rolePic;
                            this.CustomRolePicPos();
                        }
                        break;
                    default:
                        this.Character.enabled = false;
                        break;
                }
            }

            /// <summary>
            /// Resizes the portrait to its texture's native pixel size, but only when a texture is
            /// present and the portrait is shown.
            /// </summary>
            private void CustomRolePicPos()
            {
                if (this.Character.texture == null || this.Character.enabled == false) return;

                this.Character.SetNativeSize();
            }

            /// <summary>
            /// The name is the sprite "word_{who}" from the sprite sheet, so who "A" looks up
            /// "word_A". Aside slots leave the name unchanged.
            /// </summary>
            private void SetName(string _who)
            {
                switch (this.Point) {
                    case TalkingPoint.Left:
                    case TalkingPoint.Right: {
                            string atlasKey = string.Format("word_{0}", _who);
                            this.Name.sprite = SpriteSheet.GetSprite(atlasKey);
                            this.Name.SetNativeSize();
                            RectTransform rt = this.Name.GetComponent<RectTransform>();
                            // Shrinks the name to 80% of its native size, so 200x50 becomes
                            // 160x40.
                            rt.sizeDelta *= 0.8f;
                        }
                        break;
                }
            }

            #region Scale Ani

            /// <summary>
            /// Fades the root and the portrait in over 0.2 s. The backdrop becomes active and grows
            /// from 20% scale to full size over 0.3 s.
            /// </summary>
            public void Open()
            {
                this.RootGroup.DOFade(1f, 0.2f);
                this.Character.DOFade(1f, 0.2f);
                this.BgRT.gameObject.SetActive(true);
                this.BgRT.transform.localScale = new Vector3(0.2f, 0.2f, 1f);
                this.BgRT.DOScale(1f, 0.3f);
            }

            /// <summary>
            /// Waits for the 0.2 s root fade, then disables the portrait and hides the backdrop.
            /// Because the backdrop is inactive afterwards, the next Fadein calls Open again.
            /// </summary>
            public IEnumerator Close_co()
            {
                this.Character.DOFade(0f, 0.2f);
                yield return this.RootGroup.DOFade(0f, 0.2f).WaitForCompletion();
                if (this.Character != null) this.Character.enabled = false;
                this.BgRT.gameObject.SetActive(false);
            }
            #endregion Scale Ani
        }
        #endregion Sets

        #region Picture Control
        /// <summary>
        /// Highlight compares slots by reference. The matching slot is faded in, every other slot
        /// is faded out, and passing null fades them all out.
        /// </summary>
        private class PicControl
        {
            private List<Set> mGraphicList = new List<Set>();

            public void Add(Set _s)
            {
                this.mGraphicList.Add(_s);
            }

            public void Highlight(Set _s)
            {
                for (int i = 0; i < this.mGraphicList.Count; i++) {
                    Set s = this.mGraphicList[i];
                    if (s != _s) {
                        s.Fadeout();
                        continue;
                    }
                    s.Fadein();
                }
            }
        }
        #endregion Picture Control

        /// <summary>
        /// One talk line: it chooses and fills a slot, highlights it, types the text, then waits
        /// for confirm unless skip is set.
        /// </summary>
        private class Cmd_Talk
        {
            private TinyDrama mPlayer;

            private string mWho;
            private int mPoint;
            private string mPic;
            private string mContent;
            private string mKeyPrefix;
            private string[] mArgs;

            /// <summary>
            /// The delay per character. At 0.05 s, a 40-character line takes about 2 s to type out.
            /// </summary>
            private float mContentTimeDelta = 0.05f;

            public Cmd_Talk(TinyDrama _Player, string _who, int _point, string _pic, string _content, string _keyPrefix, string[] _args)
            {
                this.mPlayer = _Player;

                this.mWho = _who;
                this.mPoint = _point;
                this.mPic = _pic;
                this.mContent = _content;
                this.mKeyPrefix = _keyPrefix;
                this.mArgs = _args;
            }

            public IEnumerator Go_co()
            {
                // A point outside 1–3 changes no slot, so mCurrentSet stays on the previous line's
                // slot.
                switch (this.mPoint) {
                    case (int)TalkingPoint.Left: {
                            // A pic value of "a" becomes the path "pic/role/a". The aside case
                            // passes null, so it shows no portrait.
                            string picPath = string.Format("pic/role/{0}", this.mPic);
                            this.mPlayer.m_Sets.Left.SetData(TalkingPoint.Left, picPath, this.mWho);
                        }
                        this.mPlayer.mCurrentSet = this.mPlayer.m_Sets.Left;
                        break;
                    case (int)TalkingPoint.Right: {
                            string picPath = string.Format("pic/role/{0}", this.mPic);
                            this.mPlayer.m_Sets.Right.SetData(TalkingPoint.Right, picPath, this.mWho);
                        }
                        this.mPlayer.mCurrentSet = this.mPlayer.m_Sets.Right;
                        break;
                    case (int)TalkingPoint.Aside:
                        this.mPlayer.m_Sets.Aside.SetData(TalkingPoint.Aside, null, this.mWho);
                        this.mPlayer.mCurrentSet = this.mPlayer.m_Sets.Aside;
                        break;
                }
                this.mPlayer.mPicControl.Highlight(this.mPlayer.mCurrentSet);

                // Cleared so that a confirm left over from the previous line does not cut this
                // line's typing short.
                this.mPlayer.mConfirm = false;
                yield return this.mPlayer.StartCoroutine(this.ContentAni_co());

                if (this.mPlayer.mSkip) {
                    yield break;
                } else {
                    yield return this.mPlayer.StartCoroutine(this.WaitInput_co());
                }
            }

            /// <summary>
            /// Takes the text from the test mapping when the prefix is empty, and from Localization
            /// otherwise. It then fills placeholders from the arguments: "{0} left" with args ["5"]
            /// gives "5 left". Finally it types the text out one character at a time.
            /// </summary>
            private IEnumerator ContentAni_co()
            {
                string fullContent = string.Empty;
                if (string.IsNullOrEmpty(this.mKeyPrefix)) {
                    fullContent = this.mPlayer.mContentMappingForTest[this.mContent];
                } else {
                    fullContent = Localization.GetFormat("{0}{1}", this.mKeyPrefix, this.mContent);
                }
                if (this.mArgs != null && this.mArgs.Length > 0) {
                    fullContent = string.Format(fullContent, this.mArgs);
                }

                if (string.IsNullOrEmpty(fullContent) == false) {
                    StringBuilder currentContent = new StringBuilder();
                    for (int i = 0; i < fullContent.Length; i++) {
                        currentContent.Append(fullContent[i]);
                        this.mPlayer.mCurrentSet.Content.text = currentContent.ToString();
                        yield return new WaitForSeconds(this.mContentTimeDelta);

                        // A confirm during typing stops the typing early.
                        if (this.mPlayer.mConfirm) break;
                    }
                }

                // Setting the flag and the full text here means an interrupted line still ends
                // with its whole text shown.
                this.mPlayer.mConfirm = true;
                this.mPlayer.mCurrentSet.Content.text = fullContent;
            }

            /// <summary>
            /// Clears confirm first, so the click that finished the typing does not also advance
            /// the line. It then waits frame by frame until a new confirm or a skip.
            /// </summary>
            private IEnumerator WaitInput_co()
            {
                this.mPlayer.mConfirm = false;
                while (!this.mPlayer.mConfirm) {
                    if (this.mPlayer.mSkip) yield break;
                    yield return null;
                }
            }
        }

    }
}
