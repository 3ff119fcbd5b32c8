/*
 * A Button subclass that shows details for ItemID on click, through the lobby detail dialog when
 * LobbyModal.Instance exists and otherwise through the static Event_ShowItem. The target graphic
 * turns white on click and fully transparent on deselect.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Ixvirex;

public class StoreLuckyBagButton : Button
{
    public static event System.Action<string> Event_ShowItem;

    public string ItemID = string.Empty;

    protected override void Awake ()
    {
		base.Awake();
		onClick.AddListener(ShowItemTip);
    }

	public override void OnDeselect(BaseEventData eventData)
	{
		base.OnDeselect(eventData);
		targetGraphic.color = new Color(1, 1, 1, 0);
	}

    private void ShowItemTip()
    {
		if (LobbyModal.Instance != null)
		{
			LobbyModal.Instance.ItemDetailDialog.Show(ItemID);
		}
		else if (Event_ShowItem != null)
			Event_ShowItem(ItemID);

		targetGraphic.color = Color.white;
    }
}
