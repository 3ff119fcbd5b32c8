/*
 * Plays frame-based 2D cutout animations from an UltraAnimFile asset as a UI graphic, building one
 * textured quad per visible object whenever the mesh is rebuilt. A hidden singleton Manager keeps
 * a doubly linked list of the components that are currently Playing. While that list is non-empty,
 * it advances each component every Update by the smoothed delta time. SetAnimState is the single
 * place that adds a component to or removes it from that list, so Play, Pause, Resume, Stop and
 * end-of-range handling all go through it. UpdateUltraAnimFile must reach Initialized before
 * anything can play; OnPopulateMesh then blends the current and next frame by the fractional frame
 * number, fits the content into the RectTransform keeping its aspect ratio, and applies the
 * optional flips.
 */
#region

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.Sprites;
using UnityEngine.UI;

#endregion

namespace UnityEngine.UI
{
    /// <summary>
    /// UI graphic that renders an UltraAnimFile. Its state moves from Invalid to Initialized once a
    /// file is loaded, then between Playing and Pausing, and back to Initialized on Stop or when a
    /// non-looping range ends; at that point the mesh is emptied.
    /// </summary>
    [AddComponentMenu("UI/UltraAnim")]
    public class UltraAnim : MaskableGraphic
    {
        #region LinkedListNode

        /// <summary>
        /// Intrusive list node owned by each UltraAnim for its whole life, so registering with the
        /// Manager allocates nothing; prev and next are both null whenever the component is not in
        /// the list.
        /// </summary>
        private class LinkedListNode
        {
            public LinkedListNode prev;
            public LinkedListNode next;
            public UltraAnim anim;
        }

        #endregion

        #region Manager

        /// <summary>
        /// Hidden driver that persists across scene loads. Its Update runs only while at least one
        /// component is registered, because Register enables it for the first node and Unregister
        /// disables it when the list empties.
        /// </summary>
        class Manager : MonoBehaviour
        {
            static readonly Manager INSTANCE;

            private float mScaledDeltaTime;
            LinkedListNode mFirst;
            LinkedListNode mTemp;
            LinkedListNode mTempNext;

            /// <summary>
            /// Runs once, on first use of Manager.Instance, creating the host GameObject; the
            /// component starts disabled so nothing runs per frame until something plays.
            /// </summary>
            static Manager()
            {
                var go = new GameObject("[UltraAnim]", typeof(Manager))
                {
                    isStatic = true,
                    hideFlags = HideFlags.HideInHierarchy | HideFlags.DontSaveInEditor | HideFlags.NotEditable
                };
                DontDestroyOnLoad(go);
                INSTANCE = go.GetComponent<Manager>();
                INSTANCE.enabled = false;
            }

            public static Manager Instance { get { return INSTANCE; } }

            void Update()
            {
                if ((mTemp = mFirst) != null)
                {
                    // One delta is shared by the whole pass, so every animation advances by the
                    // same amount this frame.
                    mScaledDeltaTime = Time.smoothDeltaTime;
                    do
                    {
                        // The next node is read before UpdateFrame because that call can end
                        // playback and unregister the current node, which nulls its next link and
                        // would otherwise cut the walk short.
                        mTempNext = mTemp.next;
                        try
                        {
                            if (mTemp.anim != null)
                            {
                                mTemp.anim.UpdateFrame(mScaledDeltaTime);
                            }
                        }
                        catch (Exception e)
                        {
                            DebugHelper.LogException(e);
                        }
                        mTemp = mTempNext;
                    } while (mTemp != null);
                }
            }

            /// <summary>
            /// Prepends the node at the head in constant time. The node must not already be linked;
            /// SetAnimState ensures this by registering only on a transition into Playing.
            /// </summary>
            public void Register(UltraAnim anim)
            {
                if (mFirst != null)
                {
                    mFirst.prev = anim.node;
                    anim.node.next = mFirst;
                }
                else
                {
                    enabled = true;
                }
                mFirst = anim.node;
            }

            /// <summary>
            /// Splices the node out by patching its neighbours and moves the head forward if it was
            /// first. It then clears the node's own links so a later Register starts from a clean
            /// node.
            /// </summary>
            public void Unregister(UltraAnim anim)
            {
                if (anim.node.prev != null)
                {
                    anim.node.prev.next = anim.node.next;
                }
                if (anim.node.next != null)
                {
                    anim.node.next.prev = anim.node.prev;
                }
                if (anim.node == mFirst)
                {
                    mFirst = anim.node.next;
                }
                anim.node.prev = null;
                anim.node.next = null;
                if (mFirst == null)
                {
                    enabled = false;
                }
            }
        }

        #endregion

        #region SectionEvent

        /// <summary>
        /// Inspector-assignable event carrying the component and the section name, which is
        /// "__ALL__" when the whole file range is playing.
        /// </summary>
        [Serializable]
        public class SectionEvent : UnityEvent<UltraAnim, string> { }

        #endregion

        #region FrameEvent

        [Serializable]
        public class FrameEvent : UnityEvent<UltraAnim, int> { }

        #endregion

        #region SpriteRenderInfo

        /// <summary>
        /// Per-image geometry cached so mesh rebuilds need not query the sprite: quad edges
        /// relative to the image centre, trimmed by the sprite's transparent padding, plus the
        /// atlas UV rectangle.
        /// </summary>
        protected class SpriteRenderInfo
        {
            public Vector4 vertex; // x: -w/2, y: -h/2, z: w/2, w: h/2
            public Vector4 uv; // x: left, y: bottom, z: right, w: top

            public SpriteRenderInfo(UltraAnimImage image)
            {
                UpdateData(image);
            }

            public void UpdateData(UltraAnimImage image)
            {
                var sprite = image.Sprite;
                var w = image.Width;
                var h = image.Height;
                Vector4 padding = DataUtility.GetPadding(sprite);
                var spriteSize = new Vector2(Mathf.Round(sprite.rect.width), Mathf.Round(sprite.rect.height));

                // Example: Width 100, sprite rect width 100, padding.x 10 and padding.z 0 give
                // left 10/100*100 - 50 = -40 and right 100/100*100 - 50 = 50, so only the 10
                // trimmed pixels on the left are dropped.
                vertex = new Vector4(
                    padding.x / spriteSize.x * w - w / 2f,
                    padding.y / spriteSize.y * h - h / 2f,
                    (spriteSize.x - padding.z) / spriteSize.x * w - w / 2f,
                    (spriteSize.y - padding.w) / spriteSize.y * h - h / 2f);

                uv = DataUtility.GetOuterUV(sprite);
            }
        }

        #endregion

        public enum UpdateType
        {
            Update = 0,
            LateUpdate,
            FixedUpdate
        }

        /// <summary>
        /// Values are ordered and compared with &lt; and &gt;: above Initialized means Playing or
        /// Pausing, and above Invalid means a file is loaded.
        /// </summary>
        public enum AnimState
        {
            Invalid = -1,
            Initialized,
            Playing,
            Pausing
        }

        private readonly LinkedListNode node;

        /// <summary>
        /// Name lookup for PlaySection(string), rebuilt on each UpdateUltraAnimFile; if two
        /// sections share a name, the later one replaces the earlier.
        /// </summary>
        protected readonly Dictionary<string, UltraAnimSection> mSections = new Dictionary<string, UltraAnimSection>(); // 유니크섹션맵

        [SerializeField] protected UltraAnimFile m_UltraAnimFile = null; // 애니메이션파일

        [SerializeField] protected readonly SectionEvent m_OnEnd = new SectionEvent();
        [SerializeField] protected SectionEvent m_OnPlay = new SectionEvent();
        [SerializeField] protected FrameEvent m_OnFrameReached = new FrameEvent();

        protected SpriteRenderInfo[] mRenderInfo; // 스프라이트 데이터

        protected Texture mTexture;

        /// <summary>
        /// Frames advanced per second, computed as FrameRate * mSpeedFactor * mForward; for example
        /// 30 * 0.5 * 1 = 15.
        /// </summary>
        protected float mFramePerSecond = 0;
        protected float mSpeedFactor = 0;
        /// <summary>
        /// Fractional frame position: the integer part selects the frame drawn and the fraction
        /// sets the blend toward the next frame. mEndOfFrame is the last frame of the active range,
        /// inclusive.
        /// </summary>
        protected float mCurrentFrame = 0;
        protected float mEndOfFrame = 0;

        /// <summary>
        /// Content size from the file, used for aspect fitting and as the mirror axis for FlipX and
        /// FlipY.
        /// </summary>
        protected float mContentWidth = 0;
        protected float mContentHeight = 0;

        protected bool mFlipX = false;
        protected bool mFlipY = false;

        protected int mForward = 1;
        /// <summary>
        /// A negative value loops forever, a positive value is the number of restarts still
        /// allowed, and zero marks the current run as the last.
        /// </summary>
        protected int mLoopCount = 0;

        /// <summary>
        /// Scale and offset that map content units into the RectTransform, refreshed by
        /// UpdateLayoutAspect whenever the rect changes.
        /// </summary>
        protected float mAspectRatio;
        protected Vector2 mPadding;

        protected UltraAnimSection mCurrentSection;
        protected AnimState mCurrentState;

        /// <summary>
        /// The node is created here rather than in Awake so it exists for the object's whole life;
        /// raycastTarget is off so UI raycasts skip this graphic.
        /// </summary>
        protected UltraAnim()
        {
            node = new LinkedListNode()
            {
                prev = null,
                next = null,
                anim = this
            };
            raycastTarget = false;
            mCurrentState = AnimState.Invalid;
        }

        /// <summary>
        /// Scratch buffers shared by all instances and overwritten for every object drawn; s_UV
        /// also holds intermediate products before the real UVs are written.
        /// </summary>
        static protected readonly Vector3[] s_Vert = new Vector3[4];
        static protected readonly Vector2[] s_UV = new Vector2[4];
        static protected UIVertex s_Vertex;

        /// <summary>
        /// Ratio of the first image sprite's pixels per unit to the canvas reference, each
        /// defaulting to 100, so the result is 100/100 = 1 when not Playing or Pausing and no
        /// canvas is found.
        /// </summary>
        protected float pixelPerUnit
        {
            get
            {
                float spritePixelsPerUnit = 100f;
                float referencePixelsPerUnit = 100f;
                if (mCurrentState > AnimState.Initialized && m_UltraAnimFile.Images.Length > 0)
                {
                    spritePixelsPerUnit = m_UltraAnimFile.Images[0].Sprite.pixelsPerUnit;
                }

                if (canvas)
                {
                    referencePixelsPerUnit = canvas.referencePixelsPerUnit;
                }
                return spritePixelsPerUnit / referencePixelsPerUnit;
            }
        }
        public override Texture mainTexture { get { return mTexture; } }
        public float AnimationRate { get { return m_UltraAnimFile ? m_UltraAnimFile.FrameRate : 0; } }
        public float FramePerSecond { get { return mFramePerSecond; } }

        public float CurrentFrame { get { return mCurrentFrame; } }
        public string CurrentSection { get { return mCurrentSection == null ? "__ALL__" : mCurrentSection.Name; } }
        public AnimState CurrentState { get { return mCurrentState; } }

        public bool IsLoop { get { return mLoopCount != 0; } }
        public bool IsPlaying { get { return mCurrentState == AnimState.Playing; } }
        public bool IsPausing { get { return mCurrentState == AnimState.Pausing; } }

        public bool FlipX { get { return mFlipX; } set { mFlipX = value; } }
        public bool FlipY { get { return mFlipY; } set { mFlipY = value; } }

        /// <summary>
        /// Setting the value recomputes the rate immediately once a file is loaded;
        /// UpdateUltraAnimFile resets the factor to 1.
        /// </summary>
        public float SpeedFactor
        {
            get { return mSpeedFactor; }
            set
            {
                mSpeedFactor = value;
                if (mCurrentState != AnimState.Invalid && m_UltraAnimFile)
                {
                    mFramePerSecond = m_UltraAnimFile.FrameRate * mSpeedFactor * mForward;
                }
            }
        }
        public SectionEvent OnEnd { get { return m_OnEnd; } }

        /// <summary>
        /// Resets runtime state, then loads the serialized file without dirtying the graphic. The
        /// component disables itself when no file is assigned or loading does not reach
        /// Initialized.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            mSpeedFactor = 1f;
            mCurrentFrame = 0;
            mEndOfFrame = 0;
            mFramePerSecond = 0;
            mContentWidth = 0;
            mContentHeight = 0;
            mLoopCount = 1;
            mFlipX = false;
            mFlipY = false;
            mCurrentSection = null;
            mForward = 1;

            if (enabled = UpdateUltraAnimFile(false))
            {
                UpdateLayoutAspect();
            }
        }

        /// <summary>
        /// Stopping first unregisters from the Manager, so a disabled component is no longer
        /// advanced.
        /// </summary>
        protected override void OnDisable()
        {
            Stop();
            base.OnDisable();
        }

        /// <summary>
        /// Acts only once a file is loaded. Pinning anchorMax to anchorMin makes sizeDelta the
        /// actual size; for example, a 200x100 file with pixelPerUnit 1 gives sizeDelta 200x100.
        /// </summary>
        public override void SetNativeSize()
        {
            if (mCurrentState > AnimState.Invalid)
            {
                var spriteW = m_UltraAnimFile.Width / pixelPerUnit;
                var spriteH = m_UltraAnimFile.Height / pixelPerUnit;
                rectTransform.anchorMax = rectTransform.anchorMin;
                rectTransform.sizeDelta = new Vector2(spriteW, spriteH);
                SetAllDirty();
            }
        }

        // Internal method to set animation state
        protected virtual void SetAnimState(AnimState state)
        {
            // Same-state calls return early, which keeps a node from being registered twice.
            // Leaving Playing unregisters before the new state is applied, so Pausing simply drops
            // out of the update list.
            if (state == mCurrentState) return;
            if (mCurrentState == AnimState.Playing)
            {
                Manager.Instance.Unregister(this);
            }

            if (state == AnimState.Playing)
            {
                Manager.Instance.Register(this);
            }
            mCurrentState = state;
        }

        /// <summary>
        /// Replaces the file and reloads it, dirtying material and vertices; any playback in
        /// progress ends because loading first sets Invalid.
        /// </summary>
        public void UpdateAnimFile(UltraAnimFile _animFile)
        {
            m_UltraAnimFile = _animFile;
            UpdateUltraAnimFile();
        }
        /// <summary>
        /// Sets a white texture and Invalid, which unregisters if Playing. When a file exists, it
        /// rebuilds the section map and per-image render info, takes the first image's texture,
        /// restores speed, range and loop count to their defaults, and enters Initialized; the
        /// return value is true only in that case.
        /// </summary>
        protected virtual bool UpdateUltraAnimFile(bool dirty = true)
        {
            mTexture = Graphic.s_WhiteTexture;
            SetAnimState(AnimState.Invalid);
            if (m_UltraAnimFile)
            {
                mSections.Clear();
                for (var i = 0; i < m_UltraAnimFile.Sections.Length; i++)
                {
                    // mCurrentSection serves only as a loop variable here; it is cleared below so
                    // the whole file range is the default.
                    mCurrentSection = m_UltraAnimFile.Sections[i];
                    mSections[mCurrentSection.Name] = mCurrentSection;
                }

                mRenderInfo = new SpriteRenderInfo[m_UltraAnimFile.Images.Length];
                for (var i = 0; i < mRenderInfo.Length; i++)
                {
                    mRenderInfo[i] = new SpriteRenderInfo(m_UltraAnimFile.Images[i]);
                }

                mTexture = m_UltraAnimFile.Images[0].Sprite.texture;

                mSpeedFactor = 1f;
                mFramePerSecond = m_UltraAnimFile.FrameRate;
                mCurrentFrame = m_UltraAnimFile.StartFrame;
                mEndOfFrame = m_UltraAnimFile.EndFrame;

                mCurrentSection = null;
                mContentWidth = m_UltraAnimFile.Width;
                mContentHeight = m_UltraAnimFile.Height;
                mForward = 1;
                mLoopCount = 1;
                SetAnimState(AnimState.Initialized);

                UpdateLayoutAspect();
            }

            if (dirty)
            {
                SetMaterialDirty();
                SetVerticesDirty();
            }
            return m_UltraAnimFile && mCurrentState == AnimState.Initialized;
        }

        protected virtual void UpdateLayoutAspect()
        {
            mAspectRatio = GetPreserveAspectRect(out mPadding);
        }

        /// <summary>
        /// Re-fits the content whenever the rect is resized so vertex positions match the new size.
        /// </summary>
        protected override void OnRectTransformDimensionsChange()
        {
            UpdateLayoutAspect();
            base.OnRectTransformDimensionsChange();
        }

        /// <summary>
        /// Called by the Manager with the smoothed delta; at 30 fps, a dt of 0.02 advances 0.6
        /// frames. Vertices are dirtied only while the frame is still inside the range.
        /// </summary>
        protected virtual void UpdateFrame(float dt)
        {
            mCurrentFrame += mFramePerSecond * dt;
            if (HandleEndOfFrame(ref mCurrentFrame, mEndOfFrame))
                SetVerticesDirty();
        }

        /// <summary>
        /// Once past the end, the frame is clamped. The range then restarts (forever for a negative
        /// count, using up one restart for a positive count) or the state returns to Initialized,
        /// which empties the mesh. With loop 2 the range plays three times. OnEnd fires on every
        /// pass, after the restart or stop.
        /// </summary>
        protected virtual bool HandleEndOfFrame(ref float current, float end)
        {
            if (current > end)
            {
                current = end;
                if (mLoopCount < 0)
                {
                    PlayCurrentSectionStart();
                }
                else if (mLoopCount > 0)
                {
                    PlayCurrentSectionStart();
                    mLoopCount--;
                }
                else
                {
                    SetAnimState(AnimState.Initialized);
                    SetVerticesDirty();
                }
                m_OnEnd.Invoke(this, mCurrentSection == null ? "__ALL__" : mCurrentSection.Name);
                return false;
            }
            return true;
        }

        #region API

        /// <summary>
        /// Steps one whole frame while Playing or Pausing, clamped between the section start (0
        /// with no section) and mEndOfFrame; the fractional part is kept.
        /// </summary>
        public void AdvanceOneFrame(bool forward)
        {
            if (mCurrentState > AnimState.Initialized)
            {
                mCurrentFrame = Mathf.Clamp(mCurrentFrame + (forward ? 1 : -1),
                    mCurrentSection == null ? 0 : mCurrentSection.StartFrame,
                    mEndOfFrame);
                SetVerticesDirty();
            }
        }

        /// <summary>
        /// Called from Initialized, this also enters Pausing, and Resume then turns that into
        /// Playing with the current range.
        /// </summary>
        public void Pause()
        {
            if (mCurrentState > AnimState.Invalid)
            {
                SetAnimState(AnimState.Pausing);
            }
        }

        public void Resume()
        {
            if (mCurrentState > AnimState.Initialized)
            {
                SetAnimState(AnimState.Playing);
            }
        }

        /// <summary>
        /// Rewinds to the start of the current section, or of the whole file when none is set, and
        /// empties the mesh; it has no effect unless Playing or Pausing.
        /// </summary>
        public void Stop()
        {
            if (mCurrentState > AnimState.Initialized)
            {
                SetAnimState(AnimState.Initialized);
                if (mCurrentSection == null)
                {
                    mCurrentFrame = m_UltraAnimFile.StartFrame;
                    mEndOfFrame = m_UltraAnimFile.EndFrame;
                }
                else
                {
                    mCurrentFrame = mCurrentSection.StartFrame;
                    mEndOfFrame = mCurrentSection.EndFrame;
                }
                SetVerticesDirty();
            }
        }

        /// <summary>
        /// A null or unknown name falls back to the whole file range; false is returned only when
        /// no file is loaded. loop follows mLoopCount's rules, so the default 0 plays once.
        /// </summary>
        public bool PlaySection(string name, int loop = 0)
        {
            if (mCurrentState == AnimState.Invalid)
            {
                return false;
            }

            UltraAnimSection section = null;
            if (name != null)
            {
                mSections.TryGetValue(name, out section);
            }
            PlaySection(section, loop);
            return true;
        }


        /// <summary>
        /// Writes the sprite into the referenced file's image entry and recomputes that image's
        /// cached geometry; indices past the end are ignored.
        /// </summary>
        public void SetAnimSprite(int _index, Sprite _sprite)
        {
            if (_index >= m_UltraAnimFile.Images.Length)
            {
                return;
            }
            m_UltraAnimFile.Images[_index].Sprite = _sprite;
            mRenderInfo[_index].UpdateData(m_UltraAnimFile.Images[_index]);
        }

        #endregion

        protected void PlaySection(UltraAnimSection section, int loop)
        {
            mCurrentSection = section;
            mLoopCount = loop;
            PlayCurrentSectionStart();
        }

        /// <summary>
        /// Restarts from the start of the active range; used both for the first play and for each
        /// loop.
        /// </summary>
        protected void PlayCurrentSectionStart()
        {
            if (mCurrentSection == null)
            {
                Play(m_UltraAnimFile.StartFrame, m_UltraAnimFile.EndFrame);
            }
            else
            {
                Play(mCurrentSection.StartFrame, mCurrentSection.EndFrame);
            }
        }

        /// <summary>
        /// Sets the range and enters Playing; if the component is already Playing, the state is
        /// unchanged and the Manager list is untouched.
        /// </summary>
        protected virtual void Play(int start, int end)
        {
            mCurrentFrame = start;
            mEndOfFrame = end;
            SetAnimState(AnimState.Playing);
        }

        /// <summary>
        /// Shrinks the pixel-adjusted rect to the content's aspect ratio, shifts it by the pivot,
        /// and returns the content-to-rect scale. For content 200x100 in a 100x100 rect with pivot
        /// 0.5, the width fits, the height becomes 50, y moves up 25, and the scale is min(100/200,
        /// 50/100) = 0.5.
        /// </summary>
        protected float GetPreserveAspectRect(out Vector2 padding)
        {
            var rect = GetPixelAdjustedRect();
            var spriteSize = new Vector2(mContentWidth, mContentHeight);

            if (spriteSize.sqrMagnitude > 0.0f)
            {
                // Image Fit
                // y > x / (a/b) = x / a * b --> y / x > b / a
                var spriteRatio = spriteSize.x / spriteSize.y;
                var imageRatio = rect.width / rect.height;
                float imageDimension;
                if (spriteRatio > imageRatio) // fit width
                {
                    imageDimension = rect.height;
                    rect.height = rect.width * (1f / spriteRatio);
                    rect.y += (imageDimension - rect.height) * rectTransform.pivot.y;
                }
                else
                {
                    imageDimension = rect.width;
                    rect.width = rect.height * spriteRatio;
                    rect.x += (imageDimension - rect.width) * rectTransform.pivot.x;
                }
            }

            // padding receives the fitted rect's lower-left corner, which is added to every vertex
            // after scaling.
            padding.x = rect.x;
            padding.y = rect.y;

            var wR = rect.width / spriteSize.x;
            var hR = rect.height / spriteSize.y;
            return wR < hR ? wR : hR;
        }

        /// <summary>
        /// Draws nothing unless Playing or Pausing. Frame 12.4 draws frame 12 blended 0.4 of the
        /// way toward frame 13.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper helper)
        {
            helper.Clear();

            if (mCurrentState > AnimState.Initialized)
            {
                InterpolateFrame((int)mCurrentFrame, mCurrentFrame - Mathf.Floor(mCurrentFrame), helper);
            }
        }

        /// <summary>
        /// Builds one quad per frame object. At the last frame of the range there is no next frame,
        /// so objects are drawn without blending.
        /// </summary>
        protected void InterpolateFrame(int f, float dt, VertexHelper helper)
        {
            var frame0 = m_UltraAnimFile.Frames[f];
            var frame1 = f == mEndOfFrame ? null : m_UltraAnimFile.Frames[f + 1];

            var f0 = frame0.Objects;
            var f1 = frame1 == null ? null : frame1.Objects;

            for (var i = 0; i < f0.Length; i++)
            {
                var f0o = f0[i];
                // NextFrameIndex points into the next frame's Objects; a negative value means the
                // object has no counterpart there and is drawn as it is.
                var f1o = f0o.NextFrameIndex < 0 ? null : f1 == null ? null : f1[f0o.NextFrameIndex];
                var image = m_UltraAnimFile.Images[f0o.ImageId];
                var ri = mRenderInfo[f0o.ImageId];
                var color = f0o.Color;
                if (f1o != null) // interpolation between frames
                {
                    color = Color.Lerp(f0o.Color, f1o.Color, dt);
                    if (color.a < float.Epsilon) // do not render invisible obj
                    {
                        continue;
                    }

                    s_Vert[0] = Vector3.Lerp(f0o.TRS0, f1o.TRS0, dt);
                    s_Vert[1] = Vector3.Lerp(f0o.TRS1, f1o.TRS1, dt);
                }
                else
                {
                    if (color.a < float.Epsilon) // do not render invisible obj
                    {
                        continue;
                    }
                    s_Vert[0] = f0o.TRS0;
                    s_Vert[1] = f0o.TRS1;
                }

                // TRS0 and TRS1 act as the x and y rows of a 2x3 affine transform. These lines
                // multiply them by the image's V0 and V1 rows, leaving the combined x row in
                // s_Vert[2] and the y row in s_Vert[3].
                s_Vert[2].x = s_Vert[0].x * image.V0.x + s_Vert[0].y * image.V1.x;
                s_Vert[2].y = s_Vert[0].x * image.V0.y + s_Vert[0].y * image.V1.y;
                s_Vert[2].z = s_Vert[0].x * image.V0.z + s_Vert[0].y * image.V1.z + s_Vert[0].z;
                s_Vert[3].x = s_Vert[1].x * image.V0.x + s_Vert[1].y * image.V1.x;
                s_Vert[3].y = s_Vert[1].x * image.V0.y + s_Vert[1].y * image.V1.y;
                s_Vert[3].z = s_Vert[1].x * image.V0.z + s_Vert[1].y * image.V1.z + s_Vert[1].z;
                // Adds half the image size, passed through the linear part, to the translation;
                // the y translation is then mirrored within mContentHeight.
                s_Vert[2].z += (s_Vert[2].x * image.Width + s_Vert[2].y * image.Height) / 2f;
                s_Vert[3].z += (s_Vert[3].x * image.Width + s_Vert[3].y * image.Height) / 2f;
                s_Vert[3].z = mContentHeight - s_Vert[3].z;

                // s_UV temporarily holds each row multiplied by the quad edge values from
                // ri.vertex, so the four corners below reuse these products.
                s_UV[0].x = s_Vert[2].x * ri.vertex.x;
                s_UV[0].y = s_Vert[2].y * ri.vertex.y;
                s_UV[2].x = s_Vert[2].x * ri.vertex.z;
                s_UV[2].y = s_Vert[2].y * ri.vertex.w;
                s_UV[1].x = s_Vert[3].x * ri.vertex.x;
                s_UV[1].y = s_Vert[3].y * ri.vertex.y;
                s_UV[3].x = s_Vert[3].x * ri.vertex.z;
                s_UV[3].y = s_Vert[3].y * ri.vertex.w;

                // Each corner is the row dotted with (edge x, edge y) plus the translation: LB
                // uses (vertex.x, vertex.y) and RT uses (vertex.z, vertex.w).
                s_Vert[0].x = s_UV[0].x + s_UV[0].y + s_Vert[2].z; // LB
                s_Vert[0].y = s_UV[1].x + s_UV[1].y + s_Vert[3].z;
                s_Vert[1].x = s_UV[0].x + s_UV[2].y + s_Vert[2].z; // LT
                s_Vert[1].y = s_UV[1].x + s_UV[3].y + s_Vert[3].z;
                s_Vert[2].x = s_UV[2].x + s_UV[2].y + s_Vert[2].z; // RT
                s_Vert[2].y = s_UV[3].x + s_UV[3].y + s_Vert[3].z;
                s_Vert[3].x = s_UV[2].x + s_UV[0].y + s_Vert[2].z; // RB
                s_Vert[3].y = s_UV[3].x + s_UV[1].y + s_Vert[3].z;

                // Flips mirror the corners within the content size before they are scaled into the
                // rect.
                if (mFlipX)
                {
                    s_Vert[0].x = mContentWidth - s_Vert[0].x;
                    s_Vert[1].x = mContentWidth - s_Vert[1].x;
                    s_Vert[2].x = mContentWidth - s_Vert[2].x;
                    s_Vert[3].x = mContentWidth - s_Vert[3].x;
                }
                if (mFlipY)
                {
                    s_Vert[0].y = mContentHeight - s_Vert[0].y;
                    s_Vert[1].y = mContentHeight - s_Vert[1].y;
                    s_Vert[2].y = mContentHeight - s_Vert[2].y;
                    s_Vert[3].y = mContentHeight - s_Vert[3].y;
                }

                // The real UVs are written here: left and bottom for LB, left and top for LT,
                // right and top for RT, right and bottom for RB, matching the corner order above.
                s_UV[0].x = s_UV[1].x = ri.uv.x;
                s_UV[0].y = s_UV[3].y = ri.uv.y;
                s_UV[1].y = s_UV[2].y = ri.uv.w;
                s_UV[2].x = s_UV[3].x = ri.uv.z;
                // The object colour is tinted by the Graphic's color.
                s_Vertex.color = color * base.color;
                int current = helper.currentVertCount;
                for (var k = 0; k < 4; k++)
                {
                    s_Vertex.position = new Vector3(
                        s_Vert[k].x * mAspectRatio + mPadding.x,
                        s_Vert[k].y * mAspectRatio + mPadding.y,
                        0);
                    s_Vertex.uv0 = s_UV[k];
                    helper.AddVert(s_Vertex);
                }
                // Two triangles, LB-LT-RT and RT-RB-LB, offset by the number of vertices already
                // in the helper.
                helper.AddTriangle(current, current + 1, current + 2);
                helper.AddTriangle(current + 2, current + 3, current);
            }
        }
    }
}

#region UltraAnimFile
/// <summary>
/// UltraAnimFile - ScriptableObject Version
/// </summary>
[CreateAssetMenu(fileName = "new", menuName = "Ultra Anim/New...", order = 10001)]
public class UltraAnimFile : ScriptableObject
{
    public int Version;
    /// <summary>
    /// Base frames per second before SpeedFactor is applied.
    /// </summary>
    public int FrameRate;
    public int X;
    public int Y;
    /// <summary>
    /// Content size used for aspect fitting, flips and SetNativeSize.
    /// </summary>
    public int Width;
    public int Height;
    /// <summary>
    /// Whole-file range used when no section is active.
    /// </summary>
    public int StartFrame;
    public int EndFrame;
    public UltraAnimImage[] Images;
    public UltraAnimSection[] Sections;
    /// <summary>
    /// Indexed by frame number; blending also reads Frames[f + 1].
    /// </summary>
    public UltraAnimFrame[] Frames;
}
#endregion

#region UltraAnim Image
[Serializable]
public class UltraAnimImage
{
    // sprite
    public Sprite Sprite;
    /// <summary>
    /// Used to centre the image on its transform.
    /// </summary>
    public int Width;
    public int Height;
    /// <summary>
    /// Rows of the image's own transform, combined with each object's TRS rows when drawing.
    /// </summary>
    public Vector3 V0;
    public Vector3 V1;
}
#endregion

#region UltraAnim Section
[Serializable]
public class UltraAnimSection
{
    public string Name;
    /// <summary>
    /// Inclusive frame range played for this section.
    /// </summary>
    public int StartFrame;
    public int EndFrame;
    public int LoopStartFrame;
    public int LoopEndFrame;
    public int NextSectionIndex;
}
#endregion

#region UltraAnim Object
[Serializable]
public class UltraAnimFrameObject
{
    public int Id;
    /// <summary>
    /// Index into both Images and the component's per-image render info.
    /// </summary>
    public int ImageId;
    /// <summary>
    /// First and second rows of the object's affine transform.
    /// </summary>
    public Vector3 TRS0;
    public Vector3 TRS1;
    /// <summary>
    /// Alpha below float.Epsilon skips the object.
    /// </summary>
    public Color Color;

    public int PreviousFrameIndex;
    /// <summary>
    /// Index of the same object in the next frame's Objects, or negative when it is absent there.
    /// </summary>
    public int NextFrameIndex;
}
#endregion

#region UltraAnim Frame
[Serializable]
public class UltraAnimFrame
{
    public UltraAnimFrameObject[] Objects;
}
#endregion
