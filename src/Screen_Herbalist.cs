/*
 * Drives a herbalist screen where the player picks an elixir from a grid to cook or upgrade, and
 * views up to three shelf slots holding stored elixirs or herbalist tasks. OnEnable rebuilds the
 * elixir grid from the inventory, filtered by the herbalist rank each elixir requires, subscribes
 * to the herbalist's WorkChanged event, then calls OnWorkChanged. OnWorkChanged rebuilds
 * m_ShelfItems, fills the three slots from it and refreshes the details panel. The Selected flags
 * on the slots decide whether the panel shows a shelf entry (UpdateDetailsFromShelf) or the chosen
 * grid elixir (UpdateDetails). Button handlers pass the choice to Game.Herbalist StartWork,
 * FinishWork and CancelWork, and OnUpdate counts down the running task's remaining time.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using SmartLocalization;

public class Screen_Herbalist : GUIScreen
{
	[SerializeField][Header("GUI - Common items")]
	private UIWidget m_ElixirUpgradeGroup;
	[SerializeField]
	private UI2DSprite m_SelectedElixirIcon;
	[SerializeField]
	private UILabel m_SelectedElixirLevel;
	[SerializeField]
	private UILabel m_SelectedElixirUpgradePrice;
	[SerializeField]
	private UILabel m_SelectedElixirUpgradeTime;

	[SerializeField]
	private GameObject m_CraftDetails;
	[SerializeField]
	private UILabel m_SelectedElixirCraftPrice;
	[SerializeField]
	private UILabel m_SelectedElixirCraftTime;

	[SerializeField]
	private UIButton m_UpgradeButton;
	[SerializeField]
	private UIButton m_SpeedUpButton;
	[SerializeField]
	private UIButton m_CancelButton;
	[SerializeField]
	private UIButton m_CookButton;
	[SerializeField]
	private UIGrid m_UpgradeLabelGrid;

	[SerializeField][Header("GUI - shelf")]
	private GUIItem m_Work1;
	[SerializeField]
	private GUIItem m_Work2;
	[SerializeField]
	private GUIItem m_Work3;
	[SerializeField]
	private UILabel m_WorkTime1;
	[SerializeField]
	private UILabel m_WorkTime2;
	[SerializeField]
	private UILabel m_WorkTime3;
	[SerializeField]
	private UI2DSprite m_WorkUpgradeArrow1;
	[SerializeField]
	private UI2DSprite m_WorkUpgradeArrow2;
	[SerializeField]
	private UI2DSprite m_WorkUpgradeArrow3;

	[SerializeField][Header("GUI - Elixir details")]
	private UILabel m_ElixirName;
	[SerializeField]
	private UILabel m_ElixirDescription;
	[SerializeField]
	private UIScrollView m_DescriptionScrollView;
	[SerializeField]
	private UIGrid m_Grid;
	[SerializeField]
	private GUIItem m_ItemPrefab;

	/// <summary>
	/// The highlighted grid elixir that cooking and upgrading act on; DeselectElixir sets it to
	/// null while a shelf slot is selected.
	/// </summary>
	private GUIItem m_SelectedElixir = null;
	/// <summary>
	/// Rebuilt on each OnWorkChanged: inventory elixirs first, one entry per unit of Count, then
	/// herbalist tasks in index order. Slot n shows entry n, e.g. an elixir with Count 2 plus one
	/// task gives [elixir, elixir, task].
	/// </summary>
	private List<ShelfItem> m_ShelfItems = new List<ShelfItem>();

	public override string GetScreenName()
	{
		return "Screen_Herbalist";
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
		// Only task 0 counts down. The chain writes to the first visible time label, and
		// SetShelfItem shows a slot's label only when that slot holds task 0.
		if (Game.Herbalist[0] != null)
		{
			TimeSpan timeLeft = Game.Herbalist[0].CompleteTime - DateTime.UtcNow;
			if (m_WorkTime1.gameObject.activeSelf)
			{
				m_WorkTime1.text = timeLeft.ToString(false);
			}
			else if (m_WorkTime2.gameObject.activeSelf)
			{
				m_WorkTime2.text = timeLeft.ToString(false);
			}
			else if (m_WorkTime3.gameObject.activeSelf)
			{
				m_WorkTime3.text = timeLeft.ToString(false);
			}
		}
	}

	public void OnEnable()
	{
		// Paired with the unsubscribe in OnDisable, so a hidden screen receives no work updates.
		Game.Herbalist.WorkChanged += OnWorkChanged;

		GUIItem[] items = m_UpgradeLabelGrid.GetComponentsInChildren<GUIItem>();
		foreach(GUIItem item in items)
		{
			// Destroy only takes effect later in the frame, so unparenting first takes the items
			// out of the hierarchy at once.
			item.transform.SetParent(null);
			GameObject.Destroy(item.gameObject);
			m_SelectedElixir = null;
		}

		List<Item> elixrs = Game.User.Inventory.Elixirs;
		// The first elixir added while nothing is selected becomes the selection; with the
		// backward loop that is the last elixir in inventory order.
		for (int i = (elixrs.Count - 1); i >= 0; i--)
		{
			int requiredLevel = 0;
			// The last matching configuration wins, and an elixir with no entry keeps
			// requiredLevel 0 and is always listed; e.g. required 3 with herbalist rank 2 skips
			// it.
			foreach (var craftConfig in Game.ElixirCraftData.ElixirDropConfiguration) {
				if (craftConfig.ElixirID != elixrs[i].UniqueIdentifier) {
					continue;
				}
				requiredLevel = craftConfig.HerbalistLevelRequired;
			}
			if (requiredLevel > Game.Herbalist.Rank)
				continue;

			GameObject itemGO = NGUITools.AddChild(m_Grid.gameObject, m_ItemPrefab.gameObject);
			itemGO.SetActive(true);
			itemGO.name = elixrs[i].UniqueIdentifier;
			GUIItem item = itemGO.GetComponent<GUIItem>();
			item.Item = elixrs[i];
			if (m_SelectedElixir == null)
			{
				m_SelectedElixir = item;
				m_SelectedElixir.Selected = true;
			}
		}
		m_Grid.Reposition();
		this.GetComponentInChildren<UIScrollView>().ResetPosition();

		// Called once here so the shelf and details match the current state without waiting for
		// the event.
		OnWorkChanged();
	}

	private void OnDisable()
	{
		Game.Herbalist.WorkChanged -= OnWorkChanged;
	}

	private void OnWorkChanged()
	{
		Herbalist herbalist = Game.Herbalist;

		m_ShelfItems.Clear();
		foreach(Item elixir in Game.User.Inventory.Elixirs)
		{
			for (int i = 0; i < elixir.Count; i++)
			{
				m_ShelfItems.Add(new ShelfItem(elixir));
			}
		}

		// Each task is added only if all lower indices are non-null, so a null at index 1 also
		// hides index 2.
		if (herbalist[0] != null)
		{
			m_ShelfItems.Add(new ShelfItem(herbalist[0], 0));
			if (herbalist[1] != null)
			{
				m_ShelfItems.Add(new ShelfItem(herbalist[1], 1));
				if (herbalist[2] != null)
				{
					m_ShelfItems.Add(new ShelfItem(herbalist[2], 2));
				}
			}
		}

		// Slots unlock at herbalist ranks 1, 2 and 5; an empty slot is shown only once unlocked.
		SetShelfItem(m_Work1, m_WorkTime1, m_WorkUpgradeArrow1, 0, Game.Herbalist.Rank >= 1);
		SetShelfItem(m_Work2, m_WorkTime2, m_WorkUpgradeArrow2, 1, Game.Herbalist.Rank >= 2);
		SetShelfItem(m_Work3, m_WorkTime3, m_WorkUpgradeArrow3, 2, Game.Herbalist.Rank >= 5);

		// SetShelfItem clears Selected on slots past the end of the list, so a selected slot here
		// has an entry; with none selected the panel falls back to the grid elixir.
		if (m_Work1.Selected)
		{
			UpdateDetailsFromShelf(m_ShelfItems[0], m_Work1.Item);
		}
		else if (m_Work2.Selected)
		{
			UpdateDetailsFromShelf(m_ShelfItems[1], m_Work2.Item);
		}
		else if (m_Work3.Selected)
		{
			UpdateDetailsFromShelf(m_ShelfItems[2], m_Work3.Item);
		}
		else
		{
			UpdateDetails();
		}
	}
		
	private void SetShelfItem(GUIItem guiItem, UILabel timeLabel, UI2DSprite upgradeArrow, int index, bool shelfPlaceAvailable)
	{

		// Indices past the end of the list mean an empty slot.
		ShelfItem shelfItem = (m_ShelfItems.Count > index ? m_ShelfItems[index] : null);
		if (shelfItem != null)
		{
			if (shelfItem.Elixir != null)
			{
				guiItem.SetActiveSafe(true);
				guiItem.Item = shelfItem.Elixir;
				timeLabel.SetActiveSafe(false);
				// A stored elixir is drawn at full opacity with no timer or arrow.
				Color color = guiItem.ImageColor;
				color.a = 1f;
				guiItem.ImageColor = color;
				upgradeArrow.SetActiveSafe(false);
			}
			else if (shelfItem.Task != null)
			{
				// The task holds an item identifier, so the displayed Item is looked up from it.
				Item item = Game.Items.Find(shelfItem.Task.Item);
				guiItem.SetActiveSafe(true);
				guiItem.Item = item;
				timeLabel.SetActiveSafe(shelfItem.Task == Game.Herbalist[0]);
				upgradeArrow.SetActiveSafe(shelfItem.Task.WorkType == Worker.Work.Upgrade);
				// The running task is opaque; queued tasks are drawn at half opacity.
				if (shelfItem.Task == Game.Herbalist[0])
				{
					Color color = guiItem.ImageColor;
					color.a = 1f;
					guiItem.ImageColor = color;
				}
				else
				{
					Color color = guiItem.ImageColor;
					color.a = 0.5f;
					guiItem.ImageColor = color;
				}
			}
			else
			{
				timeLabel.SetActiveSafe(false);
				guiItem.SetActiveSafe(false);
				Debug.LogError("Error at shelf item " + index + ". It has neither elixir nor task, but also is not null.");
			}
		}
		else
		{
			// Clearing Selected here lets OnWorkChanged and OnCancelButtonClicked skip empty
			// slots.
			guiItem.Selected = false;
			guiItem.SetActiveSafe(shelfPlaceAvailable);
			guiItem.Item = null;
			timeLabel.SetActiveSafe(false);
			upgradeArrow.SetActiveSafe(false);
		}
	}

	public void OnWork1Clicked()
	{
		// Clicks on a slot with no entry are ignored; otherwise the grid selection is dropped so
		// the details panel follows the shelf.
		if (m_ShelfItems.Count < 1)
		{
			return;
		}
		m_Work1.Selected = true;
		m_Work2.Selected = false;
		m_Work3.Selected = false;
		DeselectElixir();
		UpdateDetailsFromShelf(m_ShelfItems[0], m_Work1.Item);
	}

	public void OnWork2Clicked()
	{
		if (m_ShelfItems.Count < 2)
		{
			return;
		}
		m_Work1.Selected = false;
		m_Work2.Selected = true;
		m_Work3.Selected = false;
		DeselectElixir();
		UpdateDetailsFromShelf(m_ShelfItems[1], m_Work2.Item);
	}

	public void OnWork3Clicked()
	{
		if (m_ShelfItems.Count < 3)
		{
			return;
		}
		m_Work1.Selected = false;
		m_Work2.Selected = false;
		m_Work3.Selected = true;
		DeselectElixir();
		UpdateDetailsFromShelf(m_ShelfItems[2], m_Work3.Item);
	}

	private void DeselectElixir()
	{
		if (m_SelectedElixir == null)
		{
			return;
		}
		m_SelectedElixir.Selected = false;
		m_SelectedElixir = null;
	}

	public void OnElixirClicked()
	{
		m_Work1.Selected = false;
		m_Work2.Selected = false;
		m_Work3.Selected = false;
		if (m_SelectedElixir != null)
		{
			m_SelectedElixir.Selected = false;
		}
		// UIButton.current is the NGUI button whose click is being dispatched; it identifies which
		// grid item was pressed.
		if (UIButton.current == null)
		{
			Debug.LogError("OnElixirClicked called while button is null.");
			return;
		}
		GUIItem guiItem = UIButton.current.GetComponent<GUIItem>();
		m_SelectedElixir = guiItem;
		guiItem.Selected = true;
		UpdateDetails();

		// Reset scroll to the top.
		m_DescriptionScrollView.SetDragAmount(0.5f, 0f, false);
	}

	public void OnCookButtonClicked()
	{
		// The cook button is only shown by UpdateDetails, which sets m_SelectedElixir before that
		// point.
		Game.Herbalist.StartWork(Worker.Work.Craft, m_SelectedElixir.Item);
	}

	public void OnUpgradeButtonClicked()
	{
		// An elixir can only be upgraded while its rank is below the herbalist's, e.g. a rank 2
		// elixir needs herbalist rank 3 or more; otherwise a localized popup is shown and no work
		// starts.
		if (m_SelectedElixir.Item.Rank >= Game.Herbalist.Rank)
		{
			string message = LanguageManager.Instance.GetTextValue("Worker.Herbalist.RankTooLow");
			Popup_OK.Show(message, null, true, true);
			return;
		}
		Game.Herbalist.StartWork(Worker.Work.Upgrade, m_SelectedElixir.Item);
	}

	public void OnSpeedUpButtonClicked()
	{
		// Check whether user has enough SunStones for this transaction, and menu Buy more if not.
		if (Game.User.SunStones < Game.Herbalist.FinishWorkCost)
		{
			// After a purchase the popup calls OnSunstoneBought, which finishes the work then.
			Popup_BuySunstones.Show(Game.Herbalist.FinishWorkCost, OnSunstoneBought);
			return;
		}
		Game.Herbalist.FinishWork();
	}

	public void OnCancelButtonClicked()
	{
		if (m_Work1.Selected)
		{
			// The entry's WorkIndex is the herbalist task index, not the shelf position; with one
			// stored elixir ahead, shelf entry 1 holds task 0.
			Game.Herbalist.CancelWork(m_ShelfItems[0].WorkIndex);
		}
		else if (m_Work2.Selected)
		{
			Game.Herbalist.CancelWork(m_ShelfItems[1].WorkIndex);
		}
		else if (m_Work3.Selected)
		{
			Game.Herbalist.CancelWork(m_ShelfItems[2].WorkIndex);
		}
	}

	/// <summary>
	/// Callback method called when sunstones were bought in Popup_BuySunstones.
	/// </summary>
	private void OnSunstoneBought()
	{
		Game.Herbalist.FinishWork();
	}

	/// <summary>
	/// Updates the details.
	/// </summary>
	/// <param name="shelfItem">Shelf item.</param>
	/// <param name="item">Item shown in the shelf.</param>
	private void UpdateDetailsFromShelf(ShelfItem shelfItem, Item item)
	{ 
		// item is the slot's displayed Item, the stored elixir or the task's looked-up item, so
		// name and description come from it.
		m_ElixirName.text = item.Name.ToUpper();
		m_ElixirDescription.text = item.Description;

		if (shelfItem.Elixir != null) // If this is an elixir just put in the shelf.
		{
			m_ElixirUpgradeGroup.SetActiveSafe(false);
			m_CraftDetails.SetActiveSafe(false);
			m_SpeedUpButton.SetActiveSafe(false);
			m_CancelButton.SetActiveSafe(false);
			m_CookButton.SetActiveSafe(false);

			// Reset scroll to the top.
			m_DescriptionScrollView.SetDragAmount(0.5f, 0f, false);
		}
		else
		{
			m_ElixirUpgradeGroup.SetActiveSafe(false);

			// Only the running task can be sped up; its FinishWorkCost turns red when the user
			// lacks SunStones, and the craft time label holds a localized caption instead of a
			// time.
			if (shelfItem.Task == Game.Herbalist[0]) // If this is the task being currently executed.
			{
				m_CraftDetails.SetActiveSafe(true);
				m_SelectedElixirCraftPrice.text = Game.Herbalist.FinishWorkCost.ToString() + " $S";
				m_SelectedElixirCraftPrice.color = (Game.Herbalist.FinishWorkCost > Game.User.SunStones ? Color.red : Color.white);
				m_SelectedElixirCraftTime.text = LanguageManager.Instance.GetTextValue("Menu.Price");
				m_SpeedUpButton.SetActiveSafe(true);
			}
			else // If this is the task that is scheduled for execution.
			{
				m_CraftDetails.SetActiveSafe(false);
				m_SpeedUpButton.SetActiveSafe(false);
			}

			// Both running and queued tasks can be cancelled; the cook button stays hidden in
			// shelf view.
			m_CancelButton.SetActiveSafe(true);
			m_CookButton.SetActiveSafe(false);


			// Reset scroll to the top.
			m_DescriptionScrollView.SetDragAmount(0.5f, 0f, false);
		}
	}

	/// <summary>
	/// Updates the details with selected elixir.
	/// </summary>
	private void UpdateDetails()
	{
		if (m_SelectedElixir == null)
		{
			// By default select first elixir if none is selected.
			GUIItem[] items = m_UpgradeLabelGrid.GetComponentsInChildren<GUIItem>();
			// The default pick comes from m_UpgradeLabelGrid's children; with none, nothing is
			// shown and the method returns.
			if (items.Length == 0)
			{
				Debug.LogError("No elixirs, we should never get here, because player is always able to craft at least one");
				return;
			}
			m_SelectedElixir = items[0];
			m_SelectedElixir.Selected = true;
		}

		Item item = m_SelectedElixir.Item;
		m_ElixirName.text = item.Name.ToUpper();
		m_ElixirDescription.text = item.Description;

		m_CraftDetails.SetActiveSafe(true);
		// The price is shown in Light unless the Light price is 0, then in SunStones. E.g. Light
		// 0, SunStone 5 with 3 owned shows "5 $S" in red.
		if (item.Craft.Price.Light == 0)
		{
			m_SelectedElixirCraftPrice.text = item.Craft.Price.SunStone.ToString() + " $S";
			m_SelectedElixirCraftPrice.color = (item.Craft.Price.SunStone > Game.User.SunStones ? Color.red : Color.white);
		}
		else
		{
			m_SelectedElixirCraftPrice.text = item.Craft.Price.Light.ToString() + " $L";
			m_SelectedElixirCraftPrice.color = (item.Craft.Price.Light > Game.User.Light ? Color.red : Color.white);
		}

		m_SelectedElixirCraftTime.text = TimeSpan.FromSeconds(item.Craft.Time).ToString(false);

		// The upgrade group appears only when the elixir has a next rank; its icon shows that
		// rank's sprite.
		if (item.NextRank != null)
		{
			m_ElixirUpgradeGroup.gameObject.SetActive(true);
			if (item.Upgrade.Price.Light == 0)
			{
				m_SelectedElixirUpgradePrice.text = item.Upgrade.Price.SunStone.ToString() + " $S";
				m_SelectedElixirUpgradePrice.color = (item.Upgrade.Price.SunStone > Game.User.SunStones ? Color.red : Color.white);
			}
			else
			{
				m_SelectedElixirUpgradePrice.text = item.Upgrade.Price.Light.ToString() + " $L";
				m_SelectedElixirUpgradePrice.color = (item.Upgrade.Price.Light > Game.User.Light ? Color.red : Color.white);
			}

			string levelUp = LanguageManager.Instance.GetTextValue("Menu.Item.Level");
			// The localized level text receives Rank + 2, e.g. rank 0 formats as 2.
			levelUp = string.Format( levelUp, item.Rank+2 );
			m_SelectedElixirLevel.text = levelUp;
			m_SelectedElixirUpgradeTime.text = TimeSpan.FromSeconds(item.Upgrade.Time).ToString(false);
			m_SelectedElixirUpgradeTime.SetActiveSafe(true);
			m_SelectedElixirIcon.sprite2D = item.NextRank.ItemSprite;
			m_UpgradeButton.SetActiveSafe( CanUpgrade(item) );
		}
		else
		{
			m_ElixirUpgradeGroup.gameObject.SetActive(false);
		}

		m_SpeedUpButton.SetActiveSafe(false);
		m_CancelButton.SetActiveSafe(false);
		m_CookButton.SetActiveSafe(true);

		// Both currencies are checked, so a price with both parts set needs each to be covered; a
		// free herbalist slot is also required.
		bool canAfford = Game.User.Light >= item.Upgrade.Price.Light && Game.User.SunStones >= item.Upgrade.Price.SunStone;

		m_UpgradeButton.isEnabled = Game.Herbalist.HasFreeSlot() && canAfford;

		canAfford = Game.User.Light >= item.Craft.Price.Light && Game.User.SunStones >= item.Craft.Price.SunStone;

		m_CookButton.isEnabled = Game.Herbalist.HasFreeSlot() && canAfford;


		// Reset scroll to the top.
		m_DescriptionScrollView.SetDragAmount(0.5f, 0f, false);
	}

	bool CanUpgrade( Item item  )
	{
		// False without a free slot, or when any of the three tasks already upgrades this same
		// elixir, so one elixir cannot have two upgrades queued.
		bool result = Game.Herbalist.HasFreeSlot();

		if (result)
		{
			if (result && Game.Herbalist[0] != null && Game.Herbalist[0].Item == item.UniqueIdentifier && Game.Herbalist[0].WorkType == Worker.Work.Upgrade) {
				result = false;
			}
			if (result && Game.Herbalist[1] != null && Game.Herbalist[1].Item == item.UniqueIdentifier && Game.Herbalist[1].WorkType == Worker.Work.Upgrade) {
				result = false;
			}
			if (result && Game.Herbalist[2] != null && Game.Herbalist[2].Item == item.UniqueIdentifier && Game.Herbalist[2].WorkType == Worker.Work.Upgrade) {
				result = false;
			}
		}

		return result;
	}

	/// <summary>
	/// Stores properties of item, necessary to show it in the shelf.
	/// </summary>
	private class ShelfItem
	{
		/// <summary>
		/// Each public constructor sets exactly one of Elixir and Task; SetShelfItem logs an error
		/// for an entry with neither.
		/// </summary>
		public Item Elixir;
		public Worker.WorkTask Task;
		/// <summary>
		/// Only meaningful for task entries; CancelWork receives it.
		/// </summary>
		public int WorkIndex;

		/// <summary>
		/// Keeps an entry with neither field from being made through the parameterless constructor.
		/// </summary>
		private ShelfItem() { }

		public ShelfItem(Item elixir)
		{
			Elixir = elixir;
		}

		public ShelfItem(Worker.WorkTask workTask, int workIndex)
		{
			Task = workTask;
			WorkIndex = workIndex;
		}
	}
}
