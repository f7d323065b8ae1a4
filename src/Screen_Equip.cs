/*
 * Runs an equipment screen: a grid of the user's inventory items for one category, a details panel
 * for the chosen item, and a character preview built from the equipped items. A second right-hand
 * panel lists the user's stats instead of the equip details. OnEnable resets to the equip panel,
 * defaults the category to Weapon, selects that category, rebuilds the grid and redraws the
 * character. Selecting a category or grid item goes through SelectItem, which reads and writes the
 * shared m_ActiveCategory and m_SelectedItem; CheckTutorial reads the same state after each
 * action. Equipping writes through Game.User.Equip and saves.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SmartLocalization;

public class Screen_Equip : GUIScreen {

	#region Inspector Variables
	public Transform[] CategoryButtons;
	
	[SerializeField] private UIGrid m_ItemGrid;
	[SerializeField] private UIScrollView m_ScrollView;
	[SerializeField] private GameObject m_ItemPrefab;
	
	[SerializeField] private UILabel m_ItemName;
	[SerializeField] private UILabel m_ItemDescription;

	[SerializeField] private UI2DSprite m_EquippedItem;

	[SerializeField] private UI2DSprite m_LuciaHead;
	[SerializeField] private UI2DSprite m_LuciaRobe;
	[SerializeField] private UI2DSprite m_LuciaRing;
	[SerializeField] private UI2DSprite m_LuciaLantern;
	[SerializeField] private UI2DSprite m_LuciaAmulet;
	[SerializeField] private UI2DSprite m_LuciaWeapon;

	[SerializeField] private GameObject m_EquipButton;
	[SerializeField] private GameObject m_DissolveButton;

	[SerializeField] private UITable m_DetailsTable;
	[SerializeField] private UIScrollView m_DetailsScrollView;
	[SerializeField] private GUIStat m_Stat1;
	[SerializeField] private GUIStat m_Stat2;
	[SerializeField] private GUIStat m_Stat3;

	[SerializeField] private UIWidget m_RightSideEquip;
	[SerializeField] private UIWidget m_RightSideStats;

	[SerializeField] private UIButton m_ShowStatsButton;
	[SerializeField] private UIButton m_ShowEquipButton;

	[SerializeField] private GUIStat m_StatPrefab;
	[SerializeField] private UIGrid m_StatGrid;
	[SerializeField] private UIScrollView m_StatScrollView;

	[SerializeField] private GameObject m_TutorialArrow1;
	[SerializeField] private GameObject m_TutorialArrow2;
	[SerializeField] private Player m_Lucia;
	#endregion

	#region Internal Variables
	/// <summary>
	/// m_SelectedItem stays null when the details show the equipped item without a grid button;
	/// CheckTutorial uses this to choose between its arrows.
	/// </summary>
	private GUISelectable m_SelectedCategory;
	private GUISelectable m_SelectedItem;

	/// <summary>
	/// SelectItem returns early on null without clearing this, so it holds the last non-null
	/// selection; OnEquipClicked equips it.
	/// </summary>
	private Item m_ActiveItem;
	/// <summary>
	/// Kept while the screen is disabled, so reopening returns to the last category; it is None
	/// only before the first OnEnable.
	/// </summary>
	private Item.Category m_ActiveCategory;
	#endregion

	#region Abstract Implementation
	public override string GetScreenName() {
		return "Screen_Equip";
	}
	#endregion

	#region Public Methods
	public void Start() {
		// Subscribed once in Start, so the handler stays attached while the screen is disabled;
		// OnInventoryChanged therefore checks Active before rebuilding. OnDestroy lets it go.
		Game.User.Inventory.InventoryChanged += OnInventoryChanged;
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		if (Singleton<Game>.Instance != null) {
			Game.User.Inventory.InventoryChanged -= OnInventoryChanged;
		}
	}

	/// <summary>
	/// ShowEquip runs first so stat rows built by an earlier ShowStats are destroyed before
	/// ShowStats can append new ones.
	/// </summary>
	public void OnEnable() {
		ShowEquip();

		if (m_ActiveCategory == Item.Category.None) {
			m_ActiveCategory = Item.Category.Weapon;
		}

		Item item = Game.User.Equip.GetEquippedItem(m_ActiveCategory);
		m_EquippedItem.sprite2D = item != null ? item.ItemSprite : null;

		// SelectCategory must come before RefreshItems: it shows the equipped item with no button,
		// then CreateItems re-selects that item's newly built button.
		SelectCategory(m_ActiveCategory);
		RefreshItems();
		UpdateCharacter();
		CheckTutorial();
		
	}

	public void OnItemClicked() {
		// UIButton.current is the NGUI button raising this click; each item button needs a GUIItem
		// component.
		Item item = UIButton.current.GetComponent<GUIItem>().Item;
		SelectItem(item, UIButton.current.GetComponent<GUIItem>());
		CheckTutorial();
	}	

	public void OnBackButtonClicked() {
		GUIScreen.StartTransition("Screen_StarMeadow");
	}

	public void OnEquipClicked() {
		Game.User.Equip.EquipItem(m_ActiveItem);
		m_EquippedItem.sprite2D = m_ActiveItem.ItemSprite;
		UpdateCharacter();
		
		// Both buttons are hidden because the shown item is now the equipped one.
		m_EquipButton.SetActive(false);
		m_DissolveButton.SetActive(false);
		CheckTutorial();

		Game.User.Save();
	}

	public void OnDissolveClicked() {
		
	}

	public void OnCategoryClicked() {
		// Category button GameObjects must be named exactly like Item.Category members; Enum.Parse
		// throws on any other name, and SelectCategory matches by the same names.
		SelectCategory((Item.Category)Enum.Parse(typeof(Item.Category),UIButton.current.name));
		RefreshItems();
		CheckTutorial();
	}

	public void OnEquippedItemClicked() {
		// Passing null as the button clears the grid highlight and leaves the equip button as it
		// was.
		SelectItem(Game.User.Equip.GetEquippedItem(m_ActiveCategory), null);
	}

	public void OnShowStatsButtonClicked() {
		ShowStats();
	}

	public void OnShowEquipButtonClicked() {
		ShowEquip();
	}
	#endregion
	
	#region Private Methods
	private void ShowStats() {
		m_RightSideEquip.SetActiveSafe(false);
		m_RightSideStats.SetActiveSafe(true);

		m_ShowEquipButton.SetActiveSafe(true);
		m_ShowStatsButton.SetActiveSafe(false);
		
		// Base HP is inserted at index 0 so it is the first row; four stat values give five rows.
		List<DisplayBonusValue> displayValues = Game.User.GetUserStats().GetDisplayValues();

		DisplayBonusValue baseHPValue = new DisplayBonusValue("Stat.Base.HP",m_Lucia.m_InnerData.StartHitPoints.ToString());
		displayValues.Insert(0,baseHPValue);

		for (int i = 0; i < displayValues.Count; i++) {
			GameObject statGO = NGUITools.AddChild(m_StatGrid.gameObject, m_StatPrefab.gameObject);
			statGO.SetActive(true);
			// Each row is named by its localization key, and its label shows the localized text in
			// upper case.
			statGO.name = displayValues[i].Text;

			GUIStat stat = statGO.GetComponent<GUIStat>();
			stat.Name = LanguageManager.Instance.GetTextValue(displayValues[i].Text).ToUpper();
			stat.Value = displayValues[i].Value;
		}
		m_StatGrid.Reposition();
		m_StatScrollView.ResetPosition();
	}
	
	private void ShowEquip() {
		m_StatScrollView.ResetPosition();

		// Destroy runs after the current frame's update, so destroying children while iterating
		// the transform is allowed.
		foreach (Transform child in m_StatGrid.transform) {
			if (child == m_StatGrid.transform) {
				continue;
			}

			GameObject.Destroy(child.gameObject);
		}

		m_RightSideEquip.SetActiveSafe(true);
		m_RightSideStats.SetActiveSafe(false);

		m_ShowEquipButton.SetActiveSafe(false);
		m_ShowStatsButton.SetActiveSafe(true);
	}
	
	/// <summary>
	/// A null item hides the name, description and details table and returns, keeping the previous
	/// m_ActiveItem.
	/// </summary>
	private void SelectItem(Item item, GUIItem itemButton) {
		m_ItemName.SetActiveSafe(item != null);
		m_ItemDescription.SetActiveSafe(item != null);
		m_DetailsTable.SetActiveSafe(item != null);

		if (item == null) {
			return;
		}

		m_ActiveItem = item;

		m_ItemName.text = m_ActiveItem.Name == null ? string.Empty : m_ActiveItem.Name.ToUpper();
		m_ItemDescription.text = m_ActiveItem == null ? string.Empty : m_ActiveItem.Description;

		if (m_SelectedItem != null) {
			m_SelectedItem.Selected = false;
		}

		m_SelectedItem = itemButton;

		if (m_SelectedItem != null) {
			m_SelectedItem.Selected = true;
			// The equip button is only re-evaluated when a grid button is passed; callers that
			// pass null set it themselves.
			bool showEquip = item != Game.User.Equip.GetEquippedItem(m_ActiveCategory);
			m_EquipButton.SetActive(showEquip);
			m_EquipButton.SetActive(showEquip);
		}
		
		// At most three bonus lines fit the fixed slots; with two values Stat1 and Stat2 are
		// filled and Stat3 is hidden.
		List<DisplayBonusValue> values = m_ActiveItem.CurrentRank.Bonus.GetDisplayValues();

		if(values.Count > 0){
			m_Stat1.Name = LanguageManager.Instance.GetTextValue(values[0].Text);
			m_Stat1.Value = values[0].Value;
		}

		if(values.Count > 1){
			m_Stat2.Name = LanguageManager.Instance.GetTextValue(values[1].Text);
			m_Stat2.Value = values[1].Value;
		}

		if(values.Count > 2){
			m_Stat3.Name = LanguageManager.Instance.GetTextValue(values[2].Text);
			m_Stat3.Value = values[2].Value;
		}

		m_Stat1.SetActiveSafe(values.Count > 0);
		m_Stat2.SetActiveSafe(values.Count > 1);
		m_Stat3.SetActiveSafe(values.Count > 2);

		m_DetailsTable.Reposition();
		m_DetailsScrollView.SetDragAmount(0.5f,0.0f,false);
	}
	
	private void SelectCategory(Item.Category category) {
		if (category == Item.Category.None) {
			return;
		}

		m_ActiveCategory = category;

		if (m_SelectedCategory != null) {
			m_SelectedCategory.Selected = false;
		}
		
		// The loop does not break, so if several buttons share a name the last one stays selected;
		// if none match, the old widget stays deselected in m_SelectedCategory.
		foreach (Transform t in CategoryButtons) {
			if (t.name == category.ToString()) {
				m_SelectedCategory = t.GetComponent<GUISelectable>();
				m_SelectedCategory.Selected = true;
			}
		}
		
		// The equipped item is shown with no grid button, and both action buttons are hidden since
		// nothing new is chosen.
		Item item = Game.User.Equip.GetEquippedItem(m_ActiveCategory);
		SelectItem(item, null);
		
		m_EquipButton.SetActive(false);
		m_DissolveButton.SetActive(false);
		m_EquippedItem.sprite2D = item != null ? item.ItemSprite : null;
	}
	
	/// <summary>
	/// The scroll view is reset before clearing and again after Reposition so the new list starts
	/// at its beginning.
	/// </summary>
	private void RefreshItems() {
		m_ScrollView.ResetPosition();

		ClearList();
		CreateItems();

		m_ItemGrid.Reposition();
		m_ScrollView.ResetPosition();
	}
	
	private void CreateItems() {	
		List<Item> items = Game.User.Inventory.GetItems(m_ActiveCategory);
		for (int i = 0; i < items.Count; i++) {
			GameObject itemGO = NGUITools.AddChild(m_ItemGrid.gameObject, m_ItemPrefab);
			itemGO.SetActive(true);
			itemGO.name = items[i].UniqueIdentifier;
			
			itemGO.GetComponent<GUIItem>().Item = items[i];

			// Items are compared by reference; if nothing is equipped, GetEquippedItem returns
			// null and no button is selected.
			if(items[i] == Game.User.Equip.GetEquippedItem(m_ActiveCategory)){
				SelectItem(items[i],itemGO.GetComponent<GUIItem>());
			}
		}
	}
	
	private void ClearList() {
		if (m_SelectedItem != null) {
			m_SelectedItem.Selected = false;
		}
		
		m_SelectedItem = null;
		
		// Items are unparented before Destroy because destruction is deferred, so Reposition in
		// the same frame would otherwise still lay out the dying items.
		GUIItem[] items = GetComponentsInChildren<GUIItem>();
		foreach (GUIItem item in items) {
			item.transform.SetParent(null);
			GameObject.Destroy(item.gameObject);
		}
	}

	private void OnInventoryChanged() {
		if (!Active) {
			return;
		}

		RefreshItems();
	}

	private void UpdateCharacter() {
		User.UserEquip equip = Game.User.Equip;

		// The head layer is drawn from the Cape slot.
		m_LuciaHead.sprite2D = equip.Cape != null ? equip.Cape.EquipSprite : null;
		m_LuciaRobe.sprite2D = equip.Robe != null ? equip.Robe.EquipSprite : null;
		m_LuciaRing.sprite2D = equip.Ring != null ? equip.Ring.EquipSprite : null;
		m_LuciaLantern.sprite2D = equip.Lantern != null ? equip.Lantern.EquipSprite : null;
		m_LuciaAmulet.sprite2D = equip.Amulet != null ? equip.Amulet.EquipSprite : null;
		m_LuciaWeapon.sprite2D = equip.Weapon != null ? equip.Weapon.EquipSprite : null;
	}

	private void CheckTutorial() {
		// Any tutorial state other than Finished counts, so arrows reappear whenever no weapon
		// is equipped in the Weapon category.
		bool showTutorialArrows = Tutorial.CurrentState != Tutorial.State.Finished &&
									Game.User.Equip.Weapon == null &&
									m_ActiveCategory == Item.Category.Weapon;

		// Arrow 1 shows while no grid button is selected and arrow 2 once one is, so only one
		// appears at a time.
		m_TutorialArrow1.SetActive(showTutorialArrows && m_SelectedItem == null);
		m_TutorialArrow2.SetActive(showTutorialArrows && m_SelectedItem != null);
	}
	#endregion
}
