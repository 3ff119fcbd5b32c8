/*
 * Shows a popup with a portrait and localized introduction for a role. Show hides the popup
 * instead when this object is inactive in the hierarchy or the role is not one of five accepted
 * names. Otherwise it loads the portrait, sets the text, activates the root and registers Hide
 * with GlobalBack. Hide, the sensor button and the back action all close the popup and unregister
 * it. Each time the portrait loads, it is resized to its native size.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tutorials.Lobby
{
    public class MembersIntroduction : MonoBehaviour
    {
        private const string PATH = "pic/role/";

        [SerializeField] private MonoBehaviour m_MainMonoBehaviour;
        [SerializeField] private GameObject m_Root;
        [SerializeField] private Button m_Sensor;
        [SerializeField] private RawImageEx m_RolePhoto;
        [SerializeField] private Text m_Content;

        private IconLoader mIconLoader;

        #region MONOBEHAVIOR

        private void Awake()
        {
            // The loader runs on m_MainMonoBehaviour rather than on this component.
            mIconLoader = new IconLoader(m_RolePhoto, m_MainMonoBehaviour, IconLoadPreAction.Default);
            mIconLoader.Event_Loaded += Event_IconLoaded;

            // The root starts hidden until Show is called.
            m_Root.SetActive(false);
        }

        private void OnDestroy()
        {
            // Removes the back listener in case this object is destroyed while the popup is open.
            GlobalBack.RemoveListener(Hide);
            if (mIconLoader != null)
                mIconLoader.Event_Loaded -= Event_IconLoaded;
        }

        private void OnEnable()
        {
            m_Sensor.onClick.AddListener(OnSensor_Click);
        }

        private void OnDisable()
        {
            m_Sensor.onClick.RemoveListener(OnSensor_Click);
        }

        #endregion

        #region PUBLIC

        public void Show(string _role)
        {
            // An inactive object or an unsupported role leads to Hide, so a popup that was open is
            // closed instead of left stale.
            if (!gameObject.activeInHierarchy || !IsAvailable(_role))
            {
                Hide();
                return;
            }

            string path = GetPath(_role);
            mIconLoader.Load(path, string.Empty);

            m_Content.text = GetIntroduction(_role);
            
            m_Root.SetActive(true);

            GlobalBack.AddListener(Hide);
        }

        public void Hide()
        {
            m_Root.SetActive(false);
            GlobalBack.RemoveListener(Hide);
        }

        #endregion

        #region PRIVATE

        /// <summary>
        /// For example, "ace" gives "pic/role/pic_drama_ace".
        /// </summary>
        private string GetPath(string _role)
            =>string.Format("{0}pic_drama_{1}", PATH, _role);

        /// <summary>
        /// Only these five names return true, and any other string returns false.
        /// </summary>
        private bool IsAvailable(string _role)
        {
            switch (_role)
            {
                case "ace":
                case "duc":
                case "noise":
                case "horror":
                case "musashi":
                    return true;

                default:
                    return false;
            }
        }

        private string GetIntroduction(string _role)
            => Localization.GetFormat("新手教學/{0}", _role);

        #endregion

        #region EVENT

        private void OnSensor_Click()
        {
            Hide();
        }

        private void Event_IconLoaded()
        {
            // Runs after every load, so the image takes the new texture's dimensions.
            m_RolePhoto.SetNativeSize();
        }

        #endregion
    }
}
