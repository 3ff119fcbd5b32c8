/*
 * Modal for viewing, resetting or replacing the player's head icon across three pages. From
 * MainPage, Button1 opens UploadPage and Button2 sends reset_mugshot; from UploadPage the buttons
 * open the device album or camera picker. The chosen photo arrives as base64 and is loaded by
 * IconConverter into UploadPage2, where the user may rotate it before Button1 bakes the rotation
 * into the texture and IconUploader sends it. The caller gets the new texture, or null after a
 * reset, through the Show callback, and the modal then hides.
 */
using UnityEngine;
using Ixvirex.UI.Lobby.HeadIconUpload;
using UnityEngine.UI;
using System;

namespace Ixvirex.UI.Lobby
{
    public class HeadIconUploadModal : MonoBehaviour
    {
        // Referance {
        Action<Texture> OnCompleteCallback;
        // }

        // UI {
        [SerializeField] Canvas         m_Canvas;
        [SerializeField] CanvasGroup    m_CanvasGroup;
        [SerializeField] RawImage       m_Icon;
        [SerializeField] Button         m_BackButton;

        [SerializeField] Button         m_RotationButton;
        [SerializeField] Button         m_Button1;
        [SerializeField] Button         m_Button2;
        [SerializeField] UISettings     m_UI;
        // }

        IconConverter   mConverter;
        IconUploader    mUploader;
        Texture         mCachedTexture;
        /// <summary>
        /// True only between Show and Hide; used to ignore reset replies that arrive while the
        /// modal is closed.
        /// </summary>
        Boolean         mIsDisplay;
        Page            mCurrentPage;
        /// <summary>
        /// Set per picker choice: true only for the camera on Android, then passed to
        /// IconConverter.Load.
        /// </summary>
        Boolean         mAutoAdjustAspectRatio;

        void Awake()
        {
            mConverter = new IconConverter();
            mUploader = new IconUploader();
            mConverter.Event_Completed = OnConvertCompleted;
            mConverter.Event_RotateCompleted = OnRotateCompleted;
            mConverter.Event_RotateFailed = OnRotateFailed;
            mUploader.Event_Completed = OnUploadCompleted;
            mUploader.Event_Failed = OnUploadFailed;
            ClientData.Instance.Socket_ResetMugshot += Socket_ResetMugshot;

            m_BackButton.onClick.AddListener(OnBackButton_Click);
            m_RotationButton.onClick.AddListener(OnRotationButton_Click);
            m_Button2.onClick.AddListener(OnButton2_Click);
            m_Button1.onClick.AddListener(OnButton1_Click);
        }

        void OnDestroy()
        {
            ClientData.Instance.Socket_ResetMugshot -= Socket_ResetMugshot;

            m_BackButton.onClick.RemoveListener(OnBackButton_Click);
            m_RotationButton.onClick.RemoveListener(OnRotationButton_Click);
            m_Button2.onClick.RemoveListener(OnButton2_Click);
            m_Button1.onClick.RemoveListener(OnButton1_Click);
        }

        public void Show(Texture _texture, Action<Texture> _callback = null)
        {
            GlobalBack.AddListener(OnBackButton_Click);
            // Held until Hide clears it; called with the new texture after an upload or with null
            // after a successful reset.
            OnCompleteCallback = _callback;

            m_Canvas.enabled = true;
            GD_Extension.SetActiveWithAlpha(m_CanvasGroup, true);

            mIsDisplay = true;
            mCachedTexture = _texture;
            ChangePage(Page.MainPage);
        }

        public void Hide()
        {
            // Clears any preview rotation so the next Show starts upright.
            ResetRotation();
            GlobalBack.RemoveListener(OnBackButton_Click);
            OnCompleteCallback = null;

            m_Canvas.enabled = false;
            GD_Extension.SetActiveWithAlpha(m_CanvasGroup, false);
            mIsDisplay = false;
        }

        void ChangePage(Page _page)
        {
            mCurrentPage = _page;
            // Only MainPage resets m_Icon to the cached texture; other pages keep whatever the
            // icon currently shows, such as a converted preview.
            m_UI.Apply(_page);

            switch (_page)
            {
                case Page.MainPage:
                    m_Icon.texture = mCachedTexture;
                    break;
            }
        }

        void ResetRotation()
        {
            m_Icon.transform.localRotation = Quaternion.identity;
        }

        void FixPhoto()
        {
            LobbyModal.Instance.LoadingModal.Show(Localization.Get("系統訊息/處理中"), -1f);
            // The on-screen rotation is read back and turned into an orientation so the converter
            // rotates the actual pixels to match.
            var euler = m_Icon.transform.localEulerAngles;
            var orientation = global::OrientationTool.GetOrientation(euler.y, euler.z);
            mConverter.RotateTexture(orientation);
        }

        void OnBackButton_Click()
        {
            switch (mCurrentPage)
            {
                case Page.MainPage:
                    Hide();
                    break;
                            
                case Page.UploadPage:
                    ResetRotation();
                    ChangePage(Page.MainPage);
                    break;
                            
                case Page.UploadPage2:
                    ResetRotation();
                    ChangePage(Page.UploadPage);
                    break;
            }
        }

        void OnRotationButton_Click()
        {
            var euler = m_Icon.transform.localEulerAngles;
            // Each tap turns the preview a further 90 degrees about z; four taps return it to the
            // start. Nothing is saved until FixPhoto.
            euler.z -= 90f;
            m_Icon.transform.localEulerAngles = euler;
        }

        void OnButton2_Click()
        {
            switch (mCurrentPage)
            {
                case Page.MainPage:
                    SocketRequestFactory.Create(SocketReqMode.Default, "reset_mugshot")
                        .SetContent(Localization.Get("系統訊息/處理中", "處理中"))
                        .Send();
                    break;

                case Page.UploadPage:
                    OnChooseFromCamera();
                    break;
            }
        }

        void OnButton1_Click()
        {
            switch (mCurrentPage)
            {
                case Page.MainPage:
                    ChangePage(Page.UploadPage);
                    break;

                case Page.UploadPage:
                    OnChooseFromAlbum();
                    break;

                case Page.UploadPage2:
                    Action changePage = delegate () {
                        ChangePage(Page.UploadPage2);
                    };
                    // On UploadPage2, Button1 goes through LoginRequest.Send with FixPhoto and a
                    // delegate that re-applies UploadPage2.
                    LoginRequest.Send(FixPhoto, changePage);
                    break;
            }
        }

        void OnChooseFromCamera()
        {
            // Aspect-ratio adjustment is requested only for camera photos on Android.
            mAutoAdjustAspectRatio = Application.platform == RuntimePlatform.Android;
            Undead.Event_OnReceivePhotoBase64 += OnGetPhotoFromDevice;
            Platform.showPhotoPicker(0);
        }

        void OnChooseFromAlbum()
        {
            mAutoAdjustAspectRatio = false;
            Undead.Event_OnReceivePhotoBase64 += OnGetPhotoFromDevice;
            Platform.showPhotoPicker(1);
        }

        void OnGetPhotoFromDevice(String _photoBase64)
        {
            // Unsubscribes before handling so the handler stays attached only until a photo
            // arrives.
            Undead.Event_OnReceivePhotoBase64 -= OnGetPhotoFromDevice;
            LobbyModal.Instance.LoadingModal.Show(Localization.Get("系統訊息/處理中"), -1f);
            ChangePage(Page.UploadPage2);
            // The loading modal stays up until OnConvertCompleted hides it.
            mConverter.Load(_photoBase64, mAutoAdjustAspectRatio);
        }

        void OnConvertCompleted()
        {
            LobbyModal.Instance.LoadingModal.Hide();
            m_Icon.texture = mConverter.Texture;
        }

        void OnRotateCompleted()
        {
            // The pixels are now rotated, so the preview's transform rotation is cleared to avoid
            // turning the image twice.
            ResetRotation();
            mUploader.Upload(mConverter.Data);
        }

        void OnRotateFailed()
        {
            LobbyModal.Instance.LoadingModal.Hide();
        }

        void OnUploadCompleted()
        {
            LobbyModal.Instance.LoadingModal.Hide();
            LobbyModal.Instance.SystemMessageDialog.Show(string.Empty, Localization.Get("介面文字/上傳成功"));
            mCachedTexture = mConverter.Texture;
            if(OnCompleteCallback != null)
            {
                // The callback runs before Hide because Hide clears OnCompleteCallback.
                OnCompleteCallback(mCachedTexture);
            }
            Hide();
        }

        void OnUploadFailed()
        {
            LobbyModal.Instance.LoadingModal.Hide();
        }

        void Socket_ResetMugshot(Boolean _result)
        {
            // Reset replies are ignored unless this modal is open.
            if (!mIsDisplay)
            {
                return;
            }
            LobbyModal.Instance.LoadingModal.Hide();

            // On failure the modal stays open on the current page; on success null tells the
            // caller the icon was reset.
            if(_result)
            {
                mCachedTexture = null;
                if (OnCompleteCallback != null)
                {
                    OnCompleteCallback(mCachedTexture);
                }
                Hide();
            }
        }
    }
}
