using System;
using SmartLocalization;
using Soomla.Store;
using UnityEngine;

/// <summary>
/// Offers the sunstone packs when the player is short of sunstones. A pack is bought through the
/// Sage; a purchase closes the popup, and any close runs the callback, which retries the action.
/// </summary>
public class Popup_BuySunstones : View
{
	[SerializeField]
	private UILabel m_Text;
	[SerializeField]
	private UIGrid m_PacksGrid;
	/// <summary>
	/// Row template under the grid: a button whose label shows the pack's sunstones and price.
	/// </summary>
	[SerializeField]
	private UILabel m_PackPrefab;
	private Action m_Closed;

	private static Popup_BuySunstones Screen;

	protected override void OnBack()
	{
		Close();
	}

	private void Awake()
	{
		Screen = this;
		m_PackPrefab.gameObject.SetActive(false);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Billing runs and purchases are followed only while the popup is shown.
	/// </summary>
	public void OnEnable()
	{
		SoomlaStore.StartIabServiceInBg();
		Game.Sage.PurchaseSuccess += OnPurchased;
	}

	/// <summary>
	/// Any close runs the callbacks once and clears them.
	/// </summary>
	public void OnDisable()
	{
		SoomlaStore.StopIabServiceInBg();
		Game.Sage.PurchaseSuccess -= OnPurchased;

		// Cleared before the calls, so a callback that shows the popup again keeps the one it gives.
		Action closed = m_Closed;
		m_Closed = null;
		if (closed != null)
			closed();
	}

	public static void Show(int sunstonesNeeded, Action closedAction)
	{
		Screen.m_Text.text = string.Format(LanguageManager.Instance.GetTextValue("Menu.NoSunstones"), sunstonesNeeded);
		if (closedAction != null)
			Screen.m_Closed += closedAction;
		Screen.FillPacks();
		Screen.gameObject.SetActive(true);
	}

	public void OnPackClicked()
	{
		foreach (ShopData.ShopPack pack in Game.ShopData.SunstonePacks)
		{
			if (pack.ID == UIButton.current.name)
			{
				Game.Sage.Buy(pack);
				return;
			}
		}
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	private void OnPurchased(ShopData.ShopPack pack)
	{
		Close();
	}

	/// <summary>
	/// Rows are rebuilt on each Show; old rows are detached first so Reposition skips them before
	/// Destroy takes effect.
	/// </summary>
	private void FillPacks()
	{
		foreach (UIButton row in m_PacksGrid.GetComponentsInChildren<UIButton>(true))
		{
			if (row.gameObject == m_PackPrefab.gameObject)
				continue;
			row.transform.SetParent(null);
			Destroy(row.gameObject);
		}

		foreach (ShopData.ShopPack pack in Game.ShopData.SunstonePacks)
		{
			// As on the shop screen: every UnlockedBy balance positive, no LockedBy balance positive.
			if (!ShopData.IsPackAvailable(pack) || Array.Exists(pack.UnlockedBy, id => StoreInventory.GetItemBalance(id) == 0)
			    || Array.Exists(pack.LockedBy, id => StoreInventory.GetItemBalance(id) > 0))
				continue;
			GameObject row = NGUITools.AddChild(m_PacksGrid.gameObject, m_PackPrefab.gameObject);
			row.SetActive(true);
			row.name = pack.ID;
			row.GetComponent<UILabel>().text = string.Format("{0:n0} $S  {1}", pack.Content.SunStones, GetPrice(pack));
		}
		m_PacksGrid.Reposition();
	}

	/// <summary>
	/// The store's localized price, or the numeric one, as the shop screen shows it.
	/// </summary>
	private static string GetPrice(ShopData.ShopPack pack)
	{
		var purchase = ((PurchasableVirtualItem)StoreInfo.GetItemByItemId(pack.ShopID)).PurchaseType as PurchaseWithMarket;
		if (purchase == null)
			return string.Empty;
		if (string.IsNullOrEmpty(purchase.MarketItem.MarketPriceAndCurrency))
			return purchase.MarketItem.Price.ToString("0.00");
		return purchase.MarketItem.MarketPriceAndCurrency;
	}
}
