/*
 * Previews a shop pack and forwards its purchase. The static Show fills the one live instance,
 * registered in Awake and cleared in OnDestroy, with the pack's name, light amount, equipment
 * previews and bonus badges, then transitions to it. Every equipment slot is first cleared, and
 * then filled again from the pack's items by category. The buy button switches to Screen_Sage and
 * hands it the pack that Show remembered in m_ShopPack.
 */
using UnityEngine;
using SmartLocalization;

public class Screen_ShopPackDetails : GUIScreen
{
	[SerializeField]  private UILabel m_PackName;
	[SerializeField]  private UILabel m_PackLight;
	[SerializeField]  private UI2DSprite m_LuciaHead;
	[SerializeField]  private UI2DSprite m_LuciaHeadBgr;
	[SerializeField]  private UI2DSprite m_LuciaRobe;
	[SerializeField]  private UI2DSprite m_LuciaRing;
	[SerializeField]  private UI2DSprite m_LuciaLantern;
	[SerializeField]  private UI2DSprite m_LuciaAmulet;
	[SerializeField]  private UI2DSprite m_LuciaWeapon;
	[SerializeField]  private GUIItem m_LuciaHeadItem;
	[SerializeField]  private GUIItem m_LuciaRobeItem;
	[SerializeField]  private GUIItem m_LuciaRingItem;
	[SerializeField]  private GUIItem m_LuciaLanternItem;
	[SerializeField]  private GUIItem m_LuciaAmuletItem;
	[SerializeField]  private GUIItem m_LuciaWeaponItem;
	[SerializeField]  private UI2DSprite m_NoBrainerEnergy;
	[SerializeField]  private UI2DSprite m_NoBrainerDoubleLight;
	[SerializeField]  private UI2DSprite m_NoBrainerCombo;
	[SerializeField]  private UIGrid m_NoBrainerLabelGrid;
	[SerializeField]  private UILabel m_NoBrainerEnergyLabel;
	[SerializeField]  private UILabel m_NoBrainerDoubleLightLabel;
	
	private ShopData.ShopPack m_ShopPack;
	/// <summary>
	/// Show reads this static reference, so it needs an instance that has run Awake; after
	/// OnDestroy it is null and Show would throw.
	/// </summary>
	private static Screen_ShopPackDetails Screen;
	
	public override string GetScreenName()
	{
		// Returns the GameObject name, which Show passes to StartTransition to open this screen.
		return name;
	}
	
	protected override void Awake()
	{
		base.Awake();
		Screen = this;
	}
	
	protected override void OnDestroy()
	{
		Screen = null;
		base.OnDestroy();
	}
	
	public static void Show(ShopData.ShopPack pack)
	{
		Screen.m_ShopPack = pack;
		Screen.m_PackName.text = LanguageManager.Instance.GetTextValue(pack.Name);
		Screen.m_PackLight.text = "+ " + pack.Content.Light.ToString() + " $L";
		
		// Hides every slot and clears its sprite first, so that items from a previously shown pack
		// do not carry over into this one.
		Screen.m_LuciaHeadItem.SetActiveSafe(false);
		Screen.m_LuciaRobeItem.SetActiveSafe(false);
		Screen.m_LuciaRingItem.SetActiveSafe(false);
		Screen.m_LuciaLanternItem.SetActiveSafe(false);
		Screen.m_LuciaAmuletItem.SetActiveSafe(false);
		Screen.m_LuciaWeaponItem.SetActiveSafe(false);
		Screen.m_LuciaWeapon.SetActiveSafe(false);
		
		Screen.m_LuciaHead.sprite2D = null;
		// The head background stays visible unless the pack contains a Cape item, which fills the
		// head slot instead.
		Screen.m_LuciaHeadBgr.SetActiveSafe(true);
		Screen.m_LuciaRobe.sprite2D = null;
		Screen.m_LuciaRing.sprite2D = null;
		Screen.m_LuciaLantern.sprite2D = null;
		Screen.m_LuciaAmulet.sprite2D = null;
		Screen.m_LuciaWeapon.sprite2D = null;
		
		foreach (string itemName in pack.Content.Items)
		{
			// Item names that are not found are skipped. If two items share a category, the later
			// one overwrites the earlier one, and categories without a case are ignored.
			Item item = Game.Items.Find(itemName);
			if (item == null)
			{
				continue;
			}
			
			switch (item.ItemCategory)
			{
			case Item.Category.Amulet:
				Screen.m_LuciaAmuletItem.Item = item;
				Screen.m_LuciaAmulet.sprite2D = item.CurrentRank.EquipSprite;
				Screen.m_LuciaAmuletItem.SetActiveSafe(true);
				break;
			case Item.Category.Cape:
				Screen.m_LuciaHeadItem.Item = item;
				Screen.m_LuciaHead.sprite2D = item.CurrentRank.EquipSprite;
				Screen.m_LuciaHeadItem.SetActiveSafe(true);
				Screen.m_LuciaHeadBgr.SetActiveSafe(false);
				break;
			case Item.Category.Lantern:
				Screen.m_LuciaLanternItem.Item = item;
				Screen.m_LuciaLantern.sprite2D = item.CurrentRank.EquipSprite;
				Screen.m_LuciaLanternItem.SetActiveSafe(true);
				break;
			case Item.Category.Ring:
				Screen.m_LuciaRingItem.Item = item;
				Screen.m_LuciaRing.sprite2D = item.CurrentRank.EquipSprite;
				Screen.m_LuciaRingItem.SetActiveSafe(true);
				break;
			case Item.Category.Robe:
				Screen.m_LuciaRobeItem.Item = item;
				Screen.m_LuciaRobe.sprite2D = item.CurrentRank.EquipSprite;
				Screen.m_LuciaRobeItem.SetActiveSafe(true);
				break;
			case Item.Category.Weapon:
				Screen.m_LuciaWeaponItem.Item = item;
				Screen.m_LuciaWeapon.sprite2D = item.CurrentRank.EquipSprite;
				Screen.m_LuciaWeapon.SetActiveSafe(true);
				Screen.m_LuciaWeaponItem.SetActiveSafe(true);
				break;
			}
		}
		
		// At most one badge shows: NoEnergy alone shows the energy badge, DoubleLight alone the
		// double-light badge, both the combo badge, and neither shows none.
		Screen.m_NoBrainerEnergy.SetActiveSafe(pack.Content.NoEnergy && pack.Content.DoubleLight == false);
		Screen.m_NoBrainerDoubleLight.SetActiveSafe(pack.Content.NoEnergy == false && pack.Content.DoubleLight == true);
		Screen.m_NoBrainerCombo.SetActiveSafe(pack.Content.NoEnergy == true && pack.Content.DoubleLight == true);
		Screen.m_NoBrainerEnergyLabel.text = "+ " + LanguageManager.Instance.GetTextValue("Shop.UnlimitedEnergy");
		Screen.m_NoBrainerDoubleLightLabel.text = "+ " + LanguageManager.Instance.GetTextValue("Shop.DoubleLight");
		// The labels follow each flag on its own, so both show when both flags are set, and
		// Reposition lays out the grid again after the toggles.
		Screen.m_NoBrainerEnergyLabel.SetActiveSafe(pack.Content.NoEnergy == true);
		Screen.m_NoBrainerDoubleLightLabel.SetActiveSafe(pack.Content.DoubleLight == true);
		Screen.m_NoBrainerLabelGrid.Reposition();
		
		StartTransition(Screen.GetScreenName());
	}
	
	public void OnBuyButtonClicked()
	{
		// The cast assumes that SwitchTo returns the Screen_Sage instance; any other type throws
		// InvalidCastException.
		var screen = (Screen_Sage)GUIScreen.SwitchTo("Screen_Sage");
		screen.BuyShopPack(m_ShopPack);
	}
}
