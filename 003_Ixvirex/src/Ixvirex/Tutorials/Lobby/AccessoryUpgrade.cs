/*
 * Runs a scripted accessory-upgrade tutorial screen with fixed demo values instead of player data.
 * Start fills the labels with localized text and a before-and-after preview, and then a coroutine
 * loads the icons. Upgrade, when invoked, swaps in the after-upgrade values, opens a success
 * dialog and tells LobbyTutorialMain that the step is over. The weapon preview is shown and hidden
 * along with the component's active state.
 */
using Ixvirex.UI.Lobby;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tutorials.Lobby
{
    public class AccessoryUpgrade : MonoBehaviour
    {
        [SerializeField]
        private LobbyTutorialMain m_Main = null;
        [SerializeField]
        private RawImageEx[] m_AccessoryIcons = new RawImageEx[0];
        [SerializeField]
        private Text[] m_CellTitles = new Text[0];
        [SerializeField]
        private SystemMessageDialog m_Dialog = null;
        [SerializeField]
        private Text m_WeaponName = null;
        [SerializeField]
        private RawImageEx m_MaterialIcon = null;
        [SerializeField]
        private Text m_MaterialCount = null;
        [SerializeField]
        private Text m_Level = null;
        [SerializeField]
        private Text m_Attribute = null;
        [SerializeField]
        private GameObject m_UpgradeTip = null;
        [SerializeField]
        private WeaponStudio m_WeaponStudio = null;
        [SerializeField]
        private Text m_PageTitle = null;
        [SerializeField]
        private Text m_PowerTitle = null;
        [SerializeField]
        private Text m_LevelTitle = null;
        [SerializeField]
        private Text m_AttributeTitle = null;
        [SerializeField]
        private Text m_CostTitle = null;
        [SerializeField]
        private Text m_BatchButtonTitle = null;
        [SerializeField]
        private Text m_ButtonTitle = null;

        private void Start()
        {
            SetData();
            StartCoroutine(Load());
        }

        private void OnEnable()
        {
            // The weapon id here matches the one SetData uses for the weapon name key; OnDisable
            // hides the preview again.
            m_WeaponStudio.Show("10006", WeaponDemoPos.Warehouse);
        }

        private void OnDisable()
        {
            m_WeaponStudio.Hide();
        }

        /// <summary>
        /// 升級武器
        /// </summary>
        public void Upgrade()
        {
            // Replaces the arrow previews with the final values (level 2, attribute 199.1) and
            // shows the material as 0/1 in red. StepEnd is called last, after the dialog is
            // opened.
            m_Level.text = "2";
            m_Attribute.text = "199.1";
            m_MaterialCount.text = "0/1";
            m_MaterialCount.color = Color.red;
            m_UpgradeTip.SetActive(false);
            m_Dialog.Show(Localization.Get("系統訊息標題/升級成功"), Localization.Get("系統訊息/升級成功"));
            m_Main.StepEnd();
        }

        /// <summary>
        /// Fills the static labels from localization keys and writes the pre-upgrade preview: level
        /// 1 -&gt; 2, attribute 200 -&gt; 199.1 and material 1/1 in green. m_CellTitles needs at
        /// least four entries.
        /// </summary>
        private void SetData()
        {
            m_PageTitle.text = Localization.Get("調整武器/介面訊息9");
            m_WeaponName.text = Localization.Get("道具名稱/10006");
            m_LevelTitle.text = string.Format("{0}:", Localization.Get("介面文字/等級"));
            m_PowerTitle.text = Localization.Get("lobby/共用武器/介面訊息02");
            m_CostTitle.text = Localization.Get("調整武器/介面訊息22");
            m_BatchButtonTitle.text = Localization.Get("調整武器/介面訊息27");
            m_ButtonTitle.text = Localization.Get("調整武器/介面訊息28");
            m_CostTitle.text = Localization.Get("調整武器/介面訊息22");
            m_AttributeTitle.text = Localization.Get("調整武器/介面訊息12");

            m_CellTitles[0].text = Localization.Get("調整武器/介面訊息12");
            m_CellTitles[1].text = Localization.Get("調整武器/介面訊息11");
            m_CellTitles[2].text = Localization.Get("調整武器/介面訊息19");
            m_CellTitles[3].text = Localization.Get("調整武器/介面訊息14");

            m_Level.text = "1 -> 2";
            m_Attribute.text = "200 -> 199.1";
            m_MaterialCount.text = "1/1";
            m_MaterialCount.color = Color.green;
            m_MaterialIcon.gameObject.SetActive(true);
        }

        /// <summary>
        /// Loads the material icon first and then the four accessory icons one at a time, waiting
        /// for each load. Slot i gets material_0{i+1}, so slot 0 loads material_01 and slot 3 loads
        /// material_04; m_AccessoryIcons must hold at least four entries.
        /// </summary>
        private IEnumerator Load()
        {
            yield return AssetManUtility.SetIconFromBundle(m_MaterialIcon, "pic/item/item_005").Wait();

            for (int i = 0; i < 4; i++)
            {
                yield return AssetManUtility.SetIconFromBundle(m_AccessoryIcons[i], string.Format("pic/material/material_0{0}", (i + 1))).Wait();
            }
        }
    }
}
