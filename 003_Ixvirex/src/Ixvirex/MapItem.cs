/*
 * Map pickup point for single mode: when the locally maintained player enters its trigger, it
 * reports the close time to ItemPointManager and grants a random item through ItemManager. Close
 * fades it out and deactivates it a second later, while Open cancels that and reactivates it.
 * ItemManager reads CloseTime to decide when an inactive point respawns.
 */
using UnityEngine;

namespace Ixvirex {
[RequireComponent(typeof(Collider))]
public class MapItem : MonoBehaviour
{
    #region 常數
    /// <summary>
    /// 關閉動畫名稱
    /// </summary>
    public const string DIS_ANI_NAME = "FadeOut";
    #endregion

    #region 欄位、屬性
    /// <summary>
    /// Spawn的ID(Scene位置另外建立)
    /// </summary>
    public int ID { get; private set; }

    /// <summary>
    /// 關閉動畫控制器
    /// </summary>
    private Animator mAni;

    /// <summary>
    /// 碰撞器
    /// </summary>
    private Collider mCol;

    /// <summary>
    /// 關閉的時間點
    /// </summary>
    public float CloseTime { get; private set; }
    #endregion

    #region 流程
    private void Awake()
    {
        // Forces the item layer and a trigger collider, so pickups arrive through OnTriggerEnter
        // rather than as collisions.
        gameObject.layer = LayerManager.ItemLayerValue;
        mAni = gameObject.GetComponent<Animator>();
        mCol = gameObject.GetComponent<Collider>();
        if (mCol != null) {
            mCol.isTrigger = true;
        }
    }

    private void OnTriggerEnter(Collider _col)
    {
        // Pickups in multiplayer are not handled here.
        if (!GameLogic.IsSingleMode) {
            return;
        }
        NetworkFrame frame = _col.gameObject.GetComponent<NetworkFrame>();
        if (frame != null && GameLogic.IsMaintainByMine(frame.PlayerID)) {
            //先將manager記下道具時間，再執行掉落道具
            ItemPointManager.Instance.SetItemClose(ID, StageTimer.TimeModel.Time);
            // The draw uses the win or lose table depending on the current score; an empty id is
            // ignored by AddUsableItem.
            string itemID = ItemManager.Instance.GetRandomItem();
            ItemManager.Instance.AddUsableItem(itemID, 1);
        }
    }
    #endregion

    #region Public函式
    /// <summary>
    /// 設定ID
    /// </summary>
    public void SetId(int _id)
    {
        ID = _id;
    }

    /// <summary>
    /// 關閉道具區點
    /// </summary>
    public void Close(float _closeTime)
    {
        if (mAni != null) {
            mAni.SetTrigger(DIS_ANI_NAME);
        }
        if (mCol != null) {
            // Turning the collider off at once blocks a second pickup during the 1 s fade before
            // CloseImmediate deactivates the object.
            mCol.enabled = false;
        }
        CloseTime = _closeTime;
        Invoke("CloseImmediate", 1f);
    }

    /// <summary>
    /// 強制立即關閉
    /// </summary>
    public void CloseImmediate()
    {
        if (IsInvoking()) {
            CancelInvoke();
        }
        if (mCol != null) {
            mCol.enabled = false;
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 打開道具區點
    /// </summary>
    public void Open()
    {
        // Cancels a pending delayed close from Close so it cannot hide the point again after
        // reopening.
        if (IsInvoking()) {
            CancelInvoke();
        }
        if (mCol != null) {
            mCol.enabled = true;
        }
        gameObject.SetActive(true);
    }
    #endregion
}
}
