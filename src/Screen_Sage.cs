/*
 * Runs the shop screen. The category buttons pick one list of packs from Game.ShopData, and
 * GenerateItems rebuilds the item grid from that list. Pressing an item's invoke button opens a
 * confirm popup. Confirming either starts a store purchase through Game.Sage or takes the price in
 * sunstones straight from Game.User. The purchasingEnbaled flag is cleared when a confirmation
 * opens and set again on cancel, on failure, or when Game.Sage reports success or cancellation.
 * OnEnable picks the starting category and subscribes to those Game.Sage events; OnDisable
 * unsubscribes and stops the background billing service.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Soomla.Store;
using Soomla;
using SmartLocalization;

public class Screen_Sage : GUIScreen
{
	[Header("Category buttons")]
	[SerializeField] GUISelectable m_PermanentPacksButton;
	[SerializeField] GUISelectable m_SunstonePacksButton;
	[SerializeField] GUISelectable m_LightPacksButton;
	[SerializeField] GUISelectable m_SetPacksButton;
	[SerializeField] GUISelectable m_VIPPacksButton;

	[Header("Other shop items")]
	[SerializeField] GameObject m_RightSide;
	[SerializeField] UIGrid m_ItemsGrid;
	[SerializeField] UIScrollView m_Panel;
	[SerializeField] UI2DSprite m_ShopPrefab;
	[SerializeField] GUISelectable m_VIPGuide;
	[SerializeField] UIGrid m_ButtonsGrid;

	[Header("VIP details")]
	[SerializeField] GameObject m_VIPDetails;
	[SerializeField] UILabel m_VIPSunstoneAmount;

	/// <summary>
	/// The grid item that is currently highlighted; SelectShopItem clears its highlight before
	/// highlighting a new one.
	/// </summary>
	GUISelectable m_SelectedShopPack;

	/// <summary>
	/// Pack list of the active category; GenerateItems builds the grid from it and SelectShopItem
	/// searches it by ID, so it must match the grid shown.
	/// </summary>
	List<ShopData.ShopPack> m_AvailablePacks = new List<ShopData.ShopPack>();
	ShopData.ShopPack m_SelectedPack = null;

	/// <summary>
	/// True only in the sunstone and light categories; SetShopItem shows the pack's volume label
	/// only when it is set.
	/// </summary>
	bool m_ShowCount = false;
	/// <summary>
	/// Cleared while a confirmation or purchase is pending so OnInvokeClicked ignores further
	/// clicks until the flow ends.
	/// </summary>
	bool purchasingEnbaled = true;

	public override string GetScreenName()
	{
		return "Screen_Sage";
	}

	protected override void Awake()
	{
		base.Awake();
		// The prefab is a hidden template; GenerateItems activates each clone explicitly.
		m_ShopPrefab.gameObject.SetActive(false);
	}

	public void OnEnable()
	{
		var setPacks = AvailableSetPacks();
		// Once every set pack has been bought, the set category button is removed from the grid.
		if(setPacks.Count == 0)
		{
			m_SetPacksButton.SetActiveSafe(false);
			m_ItemsGrid.Reposition();
		}

		// The set category is reopened only if it was last selected and still has packs; otherwise
		// players without vip_membership start on permanent packs and VIP members start on
		// sunstone packs.
		if(m_SetPacksButton.Selected && setPacks.Count > 0)
		{
			OnSetPacksButtonClicked();
		}
		else
		{
			if(StoreInventory.GetItemBalance("vip_membership") == 0)
			{
				OnPermanentPacksButtonClicked();
			}
			else
			{
				OnSunstonePacksButtonClicked();
			}
		}

		SoomlaStore.StartIabServiceInBg();
		
		// These subscriptions pair with the removals in OnDisable; without them each enable would
		// add another handler.
		Game.Sage.PurchaseSuccess += onMarketPurchase;
		Game.Sage.PurchaseCancelled += onMarketPurchaseCancelled;

		m_RightSide.SetActive(true);
		m_VIPDetails.SetActive(false);
	}

	public void OnDisable()
	{
		SoomlaStore.StopIabServiceInBg();

		Game.Sage.PurchaseSuccess -= onMarketPurchase;
		Game.Sage.PurchaseCancelled -= onMarketPurchaseCancelled;
	}
	
	public void BuyShopPack(ShopData.ShopPack pack)
	{
		// Sets the pack directly rather than through SelectShopItem; OnBuyConfirmClosed reads it
		// once the popup closes.
		m_SelectedPack = pack;
		purchasingEnbaled = false;
		string confirmation = LanguageManager.Instance.GetTextValue("Shop.BuyQuestion");
		confirmation = string.Format(confirmation, LanguageManager.Instance.GetTextValue(m_SelectedPack.Name));
		Popup_Confirm.Show(confirmation, OnBuyConfirmClosed);

	}

	public void OnBackButtonClicked()
	{
		GUIScreen.StartTransition("Screen_StarMeadow");
	}

	public void OnPermanentPacksButtonClicked()
	{
		// Each category handler selects exactly one of the five buttons; other methods read
		// m_SetPacksButton.Selected and m_SunstonePacksButton.Selected to know the current
		// category.
		m_PermanentPacksButton.Selected = true;
		m_SunstonePacksButton.Selected = false;
		m_LightPacksButton.Selected = false;
		m_SetPacksButton.Selected = false;
		m_VIPPacksButton.Selected = false;
		m_ShowCount = false;
		m_VIPGuide.gameObject.SetActive(true);

		m_AvailablePacks = Game.ShopData.PermanentPacks;
		GenerateItems();
	}
	
	public void OnSunstonePacksButtonClicked()
	{
		m_PermanentPacksButton.Selected = false;
		m_SunstonePacksButton.Selected = true;
		m_LightPacksButton.Selected = false;
		m_SetPacksButton.Selected = false;
		m_VIPPacksButton.Selected = false;
		m_ShowCount = true;
		m_VIPGuide.gameObject.SetActive(true);

		m_AvailablePacks = Game.ShopData.SunstonePacks;
		GenerateItems();
	}

	public void OnLightPacksButtonClicked()
	{
		m_PermanentPacksButton.Selected = false;
		m_SunstonePacksButton.Selected = false;
		m_LightPacksButton.Selected = true;
		m_SetPacksButton.Selected = false;
		m_VIPPacksButton.Selected = false;
		m_ShowCount = true;
		m_VIPGuide.gameObject.SetActive(true);

		m_AvailablePacks = Game.ShopData.LightPacks;
		GenerateItems();
	}

	public void OnSetPacksButtonClicked()
	{
		m_PermanentPacksButton.Selected = false;
		m_SunstonePacksButton.Selected = false;
		m_LightPacksButton.Selected = false;
		m_SetPacksButton.Selected = true;
		m_VIPPacksButton.Selected = false;
		m_ShowCount = false;
		m_VIPGuide.gameObject.SetActive(true);

		m_AvailablePacks = AvailableSetPacks();

		// If no set packs remain, the button is hidden, both grids are laid out again and the
		// screen falls back to sunstone packs.
		if(m_AvailablePacks.Count == 0)
		{
			m_SetPacksButton.SetActiveSafe(false);
			m_ItemsGrid.Reposition();
			m_ButtonsGrid.Reposition();

			OnSunstonePacksButtonClicked();
		}
		else
		{
			GenerateItems();
		}
	}

	public void OnVipDetailsClicked()
	{
		m_RightSide.SetActive(true);
		m_VIPDetails.SetActive(false);

		// The details panel is hidden, then its alpha tween is restarted from its first frame.
		var tween = m_VIPDetails.GetComponent<TweenAlpha>();
		tween.ResetToBeginning();
		tween.enabled = true;
	}

	/// <summary>
	/// Returns a copy of Game.ShopData.SetPacks without the packs whose ID is in
	/// ShopData.GetPurchasedPackIDs. Walking backwards keeps indices valid while RemoveAt shifts
	/// entries: with A, B, C and B bought, C is kept, B is removed and A is kept, giving [A, C].
	/// </summary>
	private List<ShopData.ShopPack> AvailableSetPacks()
	{
		var purchased = ShopData.GetPurchasedPackIDs();

		var setPacks = new List<ShopData.ShopPack>(Game.ShopData.SetPacks);
		for (int i = setPacks.Count - 1; i >= 0; --i)
		{
			if (purchased.Contains(setPacks[i].ID))
			{
				setPacks.RemoveAt(i);
			}
		}

		return setPacks;
	}

	public void OnVIPPacksButtonClicked()
	{
		m_PermanentPacksButton.Selected = false;
		m_SunstonePacksButton.Selected = false;
		m_LightPacksButton.Selected = false;
		m_SetPacksButton.Selected = false;
		m_VIPPacksButton.Selected = true;
		m_ShowCount = false;
		m_VIPGuide.gameObject.SetActive(false);
		
		m_AvailablePacks = Game.ShopData.VIPPacks;
		GenerateItems();
	}

	public void OnVIPGuideClicked()
	{
		OnVIPPacksButtonClicked();
		OpenVIPDetails();
	}

	public void OnShopItemClicked()
	{
		// UIButton.current is the button that raised the click. Its item becomes the selection,
		// then the set category opens the pack detail screen and the VIP category opens the VIP
		// panel.
		SelectShopItem(UIButton.current.GetComponent<GUISelectable>());
		if(m_SetPacksButton.Selected)
		{
			Screen_ShopPackDetails.Show(m_SelectedPack);
		}				

		if(m_VIPPacksButton.Selected)
		{
			OpenVIPDetails();
		}
	}

	private void OpenVIPDetails()
	{
		// The "+ N $S" bonus line appears only when the first VIP pack grants a positive number of
		// sunstones.
		if((Game.ShopData.VIPPacks.Count > 0) && (Game.ShopData.VIPPacks[0].Content.SunStones > 0))
		{
			m_VIPSunstoneAmount.text = "+ " + Game.ShopData.VIPPacks[0].Content.SunStones + " $S";
			m_VIPSunstoneAmount.SetActiveSafe(true);
		}
		else
		{
			m_VIPSunstoneAmount.SetActiveSafe(false);
		}
		m_RightSide.SetActive(false);
		m_VIPDetails.SetActive(true);
	}
	
	public void OnInvokeClicked()
	{		
		if(!purchasingEnbaled)
		{
			return;
		}
		purchasingEnbaled = false;
		// The invoke button sits inside a shop item, so the item is found on its parents;
		// SelectShopItem then sets m_SelectedPack from the item's name.
		SelectShopItem(UIButton.current.GetComponentInParent<GUISelectable>());
		string confirmation = LanguageManager.Instance.GetTextValue("Shop.BuyQuestion");
		confirmation = string.Format(confirmation, LanguageManager.Instance.GetTextValue(m_SelectedPack.Name));
		Popup_Confirm.Show(confirmation, OnBuyConfirmClosed);
	}

	/// <summary>
	/// Packs with a ShopID whose store item is bought with market money or with a virtual item go
	/// through PurchaseInapp. Packs with no ShopID, or whose item is missing or has another
	/// purchase type, are paid in sunstones.
	/// </summary>
	private void OnBuyConfirmClosed(bool shouldBuy)
	{
		if( !shouldBuy )
		{ 
			purchasingEnbaled = true;
			return;
		}
		
		PurchasableVirtualItem itm = null;
		if (!string.IsNullOrEmpty(m_SelectedPack.ShopID))
		{
			itm = (PurchasableVirtualItem)StoreInfo.GetItemByItemId(m_SelectedPack.ShopID);
		}

		if( (itm != null) && (itm.PurchaseType is PurchaseWithMarket) )
		{
			PurchaseInapp();
		}
		else if( (itm != null) && (itm.PurchaseType is PurchaseWithVirtualItem) )
		{
			PurchaseInapp();
		}
		else
		{
			PurchaseSunstone();
		}
	}

	private void onMarketPurchaseCancelled(ShopData.ShopPack pack)
	{
		string info = "Shop.OnPurchaseCancelled";
		info =  LanguageManager.Instance.GetTextValue(info);
		Popup_OK.Show(info, null, interruptable: true, inAnimation: true);
		purchasingEnbaled = true;
	}

	private void onMarketPurchase(ShopData.ShopPack pack)
	{
		string info = "Shop.OnPurchased";
		info =  LanguageManager.Instance.GetTextValue(info);
		info = string.Format(info, LanguageManager.Instance.GetTextValue(pack.Name));
		Popup_OK.Show(info, null, interruptable: true, inAnimation: true);
		purchasingEnbaled = true;
		// The grid is rebuilt so lock and unlock conditions that depend on item balances are
		// checked again after the purchase.
		GenerateItems();
	}
	
	private void onItemPurchased(PurchasableVirtualItem itm, string payload)
	{
		string info = "Shop.OnPurchased";
		info =  LanguageManager.Instance.GetTextValue(info);
		info = string.Format(info, LanguageManager.Instance.GetTextValue(itm.Name));
		Popup_OK.Show(info, null, interruptable: true, inAnimation: true);
		purchasingEnbaled = true;
	}

	private void PurchaseInapp()
	{
		// When the item is affordable, Game.Sage.Buy takes over and purchasing is re-enabled later
		// by the PurchaseSuccess or PurchaseCancelled handler; otherwise it is re-enabled here.
		if(StoreInventory.CanAfford(m_SelectedPack.ShopID))
		{
			Game.Sage.Buy(m_SelectedPack);
		}
		else
		{
			Popup_OK.Show(LanguageManager.Instance.GetTextValue("Menu.CantAfford"), null, interruptable: true, inAnimation: true);
			purchasingEnbaled = true;
		}
	}

	private void PurchaseSunstone()
	{
		// Example: a price of 50 with 30 sunstones owned shows the message and deducts nothing.
		if (m_SelectedPack.SunStonePrice > Game.User.SunStones)
		{
			Popup_OK.Show("Not enough sunstones", null, interruptable: true, inAnimation: true);
			purchasingEnbaled = true;
			return;
		}
		Game.User.TakeSunStones(m_SelectedPack.SunStonePrice);
		Game.Sage.GivePack(m_SelectedPack);

		string info = "Shop.OnPurchased";
		info =  LanguageManager.Instance.GetTextValue(info);
		info = string.Format(info, LanguageManager.Instance.GetTextValue(m_SelectedPack.Name));
		Popup_OK.Show(info, null, interruptable: true, inAnimation: true);
		purchasingEnbaled = true;

		// Reopening the set category drops the pack just bought, and falls back to sunstone packs
		// if none remain.
		if(m_SetPacksButton.Selected)
		{
			OnSetPacksButtonClicked();
		}
	}

	void DeletePacks()
	{
		// Every selectable under the grid is destroyed except the object named VIPGuide. Each one
		// is detached first because Destroy only takes effect at the end of the frame, and the
		// later Reposition calls would still count it.
		var items = m_ItemsGrid.GetComponentsInChildren<GUISelectable>();

		m_VIPGuide.Selected = false;

		foreach (var item in items)
		{
			if(item.name == "VIPGuide") continue;

			item.transform.SetParent(null);
			GameObject.Destroy(item.gameObject);
		}
	}
	
	void GenerateItems()
	{
		m_Panel.ResetPosition();
		
		DeletePacks();
		
		if (m_AvailablePacks == null)
		{
			return;
		}
		
		// Where is lazy, so ShopData.IsPackAvailable runs for each pack during the loop below.
		var packs = m_AvailablePacks.Where(obj => ShopData.IsPackAvailable(obj));
		
		bool shownSomething = false;
		foreach (var pack in packs)
		{
			// A pack with UnlockedBy entries shows only if every listed item has a positive
			// balance; for example, balances 1 and 0 hide it.
			if(pack.UnlockedBy != null && pack.UnlockedBy.Length > 0)
			{	
				bool unlocked = true;
				
				foreach (var unlockId in pack.UnlockedBy)
				{
					unlocked = unlocked && (StoreInventory.GetItemBalance(unlockId) > 0);
				}
				if(!unlocked)
				{
					continue;
				}
			}                        
			
			// A pack with LockedBy entries is hidden as soon as any listed item has a positive
			// balance.
			if(pack.LockedBy != null && pack.LockedBy.Length > 0)
			{
				bool locked = false;
				
				foreach (var lockId in pack.LockedBy)
				{
					locked = locked || (StoreInventory.GetItemBalance(lockId) > 0);
				}
				if(locked)
				{
					continue;
				}
			}
			
			shownSomething = true;
			var shopItem = NGUITools.AddChild(m_ItemsGrid.gameObject, m_ShopPrefab.gameObject);
			shopItem.SetActive(true);
			shopItem.name = pack.ID;
			SetShopItem(shopItem, pack);
		}
		
		// An empty category falls back to sunstone packs; empty sunstone packs stay shown empty.
		if(!shownSomething && !m_SunstonePacksButton.Selected)
		{
			// This call runs GenerateItems again with the sunstone button selected, which stops
			// the fallback from repeating.
			OnSunstonePacksButtonClicked();
			return;
		}
		
		bool vipUnlocked = StoreInventory.GetItemBalance("vip_membership") > 0;
		bool noEnergyOpposition = (Game.User.DoubleLight && Game.User.NoEnergy == true);
		// VIP members never see the permanent or VIP category buttons; players with both
		// DoubleLight and NoEnergy set lose only the permanent button.
		m_PermanentPacksButton.SetActiveSafe(!vipUnlocked && !noEnergyOpposition);
		m_VIPPacksButton.SetActiveSafe(!vipUnlocked);

		if(m_VIPGuide.gameObject.activeSelf)
		{
			// Reparenting the guide makes it the last child of the grid, after the items just
			// added.
			m_VIPGuide.transform.parent = m_VIPPacksButton.transform;
			m_VIPGuide.transform.parent = m_ItemsGrid.transform;
		}
		
		m_ItemsGrid.Reposition();	
		m_Panel.ResetPosition();
		m_ButtonsGrid.Reposition();	
	}

	private void Deselect()
	{
	}

	/// <summary>
	/// A null argument only removes the current highlight and leaves m_SelectedPack as it was. The
	/// lookup matches the item's name, which GenerateItems set to the pack ID; if nothing matches,
	/// m_SelectedPack keeps its old value.
	/// </summary>
	private void SelectShopItem(GUISelectable shopItemSelectable)
	{
		if (m_SelectedShopPack != null)
		{
			m_SelectedShopPack.Selected = false;
		}

		if (shopItemSelectable == null)
		{
			return;
		}

		m_SelectedShopPack = shopItemSelectable;
		m_SelectedShopPack.Selected = true;
		
		foreach (var pack in m_AvailablePacks)
		{	
			if (pack.ID == m_SelectedShopPack.name)
			{
				m_SelectedPack = pack;
				break;
			}
		}
	}
	
	private void SetShopItem(GameObject shopItem, ShopData.ShopPack pack)
	{
		// Relies on the prefab's child names: Pack Icon, PackNameLabel, PackCount, and
		// InvokeButton with InvokeButtonLabel inside it.
		var texture = shopItem.transform.FindChild("Pack Icon").GetComponent<UI2DSprite>();
		var nameLabel = shopItem.transform.FindChild("PackNameLabel").GetComponent<UILabel>();
		var priceLabel = shopItem.transform.FindChild("InvokeButton").FindChild("InvokeButtonLabel").GetComponent<UILabel>();
		var volumeLabel = shopItem.transform.FindChild("PackCount").GetComponent<UILabel>();

		texture.sprite2D = pack.GUIImage;
		nameLabel.text = pack.Name == "Shop.VIP" ? string.Empty : LanguageManager.Instance.GetTextValue(pack.Name);
		volumeLabel.SetActiveSafe(m_ShowCount == true);

		if(m_ShowCount)
		{
			// Shows sunstones, or light when the sunstone count is 0; for example, 1500 formats
			// with n0 as 1,500 in cultures that group with commas.
			int volume = pack.Content.SunStones == 0 ? pack.Content.Light : pack.Content.SunStones;
			volumeLabel.text = string.Format("{0:n0}", volume);
		}

		// Packs without a ShopID show the localized sunstone price. Market items show the store's
		// price string, or the bare price formatted as 0.00 (4.99, say) when that string is empty.
		// Virtual-item purchases show the amount followed by " $S".
		if(string.IsNullOrEmpty(pack.ShopID))
		{
			string price = LanguageManager.Instance.GetTextValue("Shop.SunstonePrice");
			price = string.Format(price, pack.SunStonePrice);
			priceLabel.text = price;
		}
		else
		{
			var itemDefinition = (PurchasableVirtualItem)StoreInfo.GetItemByItemId(pack.ShopID);
			if( itemDefinition.PurchaseType is PurchaseWithMarket)
			{
				string price = ((PurchaseWithMarket)itemDefinition.PurchaseType).MarketItem.MarketPriceAndCurrency;
				if(string.IsNullOrEmpty(price))
				{
					price = ((PurchaseWithMarket)itemDefinition.PurchaseType).MarketItem.Price.ToString("0.00");
				}
				priceLabel.text = price;
			}
			else if(itemDefinition.PurchaseType is PurchaseWithVirtualItem)
			{
				var purchaseType = (PurchaseWithVirtualItem)itemDefinition.PurchaseType;
				string price = purchaseType.Amount.ToString() + " $S";
				priceLabel.text = price;
			}
		}
	}
}
