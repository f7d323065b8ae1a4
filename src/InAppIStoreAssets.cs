/*
 * Defines the in-game store catalogue for the Soomla store framework: two virtual currencies
 * (sunstone and light), twenty currency packs and four lifetime goods. Sunstone packs and VIP
 * membership are bought with real money through the app market, while light packs and the other
 * three lifetime goods are paid for with sunstones. All items are static objects built once at
 * class load. The IStoreAssets methods at the bottom gather them into arrays for the framework to
 * read. Items refer to one another only through the string ID constants, never through object
 * references.
 */
using UnityEngine;
using System.Collections.Generic;
using Soomla.Store;

public class InAppIStoreAssets : IStoreAssets
{
	/// <summary>
	/// Each sunstone pack ID is passed twice, as the pack's item ID and as the market product ID in
	/// PurchaseWithMarket. It therefore has to match the product set up in the app store, or a
	/// market purchase cannot be tied back to the pack.
	/// </summary>
	public const string SUNSTONE_PACK_160_ID = "sunstone_160";
	public const string SUNSTONE_PACK_250_ID = "sunstone_250";
	public const string SUNSTONE_PACK_600_ID = "sunstone_600";
	public const string SUNSTONE_PACK_1200_ID = "sunstone_1200";
	public const string SUNSTONE_PACK_2500_ID = "sunstone_2500";
	public const string SUNSTONE_PACK_6500_ID = "sunstone_6500";
	public const string SUNSTONE_PACK_15000_ID = "sunstone_15000";
	public const string SUNSTONE_PACK_50000_ID = "sunstone_50000";
	
	/// <summary>
	/// VIP sunstone packs use their own set of IDs. Each is therefore a separate market product
	/// with its own price, apart from the regular packs.
	/// </summary>
	public const string SUNSTONE_PACK_VIP_200_ID = "200sunstones_vip";
	public const string SUNSTONE_PACK_VIP_300_ID = "300sunstones_vip";
	public const string SUNSTONE_PACK_VIP_700_ID = "700sunstones_vip";
	public const string SUNSTONE_PACK_VIP_1300_ID = "1300sunstones_vip";
	public const string SUNSTONE_PACK_VIP_2600_ID = "2600sunstones_vip";
	public const string SUNSTONE_PACK_VIP_7000_ID = "7000sunstones_vip";
	public const string SUNSTONE_PACK_VIP_16000_ID = "16000sunstones_vip";
	public const string SUNSTONE_PACK_VIP_52000_ID = "52000sunstones_vip";

	/// <summary>
	/// Light pack IDs are only item IDs. These packs are bought with sunstones, so no market
	/// product carries these strings.
	/// </summary>
	public const string LIGHT_PACK_5000_ID = "light_5000";
	public const string LIGHT_PACK_10000_ID = "light_10000";
	public const string LIGHT_PACK_20000_ID = "light_20000";
	public const string LIGHT_PACK_50000_ID = "light_50000";

	/// <summary>
	/// These four IDs name the lifetime goods, and LifetimeCategory lists them again. Renaming one
	/// means changing both places, which happens automatically as long as both keep using the
	/// constant.
	/// </summary>
	public const string DOUBLE_LIGHT_LIFETIME_ID = "double_light";
	public const string UNLIMITED_ENERGY_LIFETIME_ID = "unlimited_energy";
	public const string DOUBLE_LIGHT_UNLIMITED_ENERGY_LIFETIME_ID = "double_light_unlimited_energy";
	public const string VIP_LIFETIME_ID = "vip_membership";

	/// <summary>
	/// Packs and virtual-item prices name their currency by these strings, not by the
	/// VirtualCurrency objects below. A pack is linked to its currency through this ID alone.
	/// </summary>
	public const string SUNSTONE_CURRENCY_ITEM_ID = "currency_sunstone";
	public const string LIGHT_CURRENCY_ITEM_ID = "currency_light";
	
	/// <summary>
	/// The first two arguments are the currency's name and description; the third is the ID that
	/// other items point at.
	/// </summary>
	public static VirtualCurrency SunStoneCurrency = new VirtualCurrency(
		"Suntone",
		"Suntone",
		SUNSTONE_CURRENCY_ITEM_ID
	);
	
	public static VirtualCurrency LightCurrency = new VirtualCurrency(
		"Light",
		"Light",
		LIGHT_CURRENCY_ITEM_ID
	);
	
	/// <summary>
	/// Arguments in order: name, an empty description, item ID, currency amount, ID of the currency
	/// the pack fills, and how it is paid for. Here payment is a market purchase of product
	/// sunstone_160 at 3.99.
	/// </summary>
	public static VirtualCurrencyPack SunstonePack160 = new VirtualCurrencyPack(
		"Shop.Sunstone.160",
		string.Empty,
		SUNSTONE_PACK_160_ID,
		0,
		SUNSTONE_CURRENCY_ITEM_ID,
		new PurchaseWithMarket(SUNSTONE_PACK_160_ID, 3.99)
	);

	public static VirtualCurrencyPack SunstonePack250 = new VirtualCurrencyPack(
		"Shop.Sunstone.250",
		string.Empty,
		SUNSTONE_PACK_250_ID,
		0,
		SUNSTONE_CURRENCY_ITEM_ID,
		new PurchaseWithMarket(SUNSTONE_PACK_250_ID, 4.99)
	);

	public static VirtualCurrencyPack SunstonePack600 = new VirtualCurrencyPack(
		"Shop.Sunstone.600",
		string.Empty,
		SUNSTONE_PACK_600_ID,
		0,
		SUNSTONE_CURRENCY_ITEM_ID,
		new PurchaseWithMarket(SUNSTONE_PACK_600_ID, 9.99)
	);
	
	public static VirtualCurrencyPack SunstonePack1200 = new VirtualCurrencyPack(
		"Shop.Sunstone.1200",
		string.Empty,
		SUNSTONE_PACK_1200_ID,
		0,
		SUNSTONE_CURRENCY_ITEM_ID,
		new PurchaseWithMarket(SUNSTONE_PACK_1200_ID, 14.99)
	);
	
	public static VirtualCurrencyPack SunstonePack2500 = new VirtualCurrencyPack(
		"Shop.Sunstone.2500",
		string.Empty,
		SUNSTONE_PACK_2500_ID,
		0,
		SUNSTONE_CURRENCY_ITEM_ID,
		new PurchaseWithMarket(SUNSTONE_PACK_2500_ID, 24.99)
	);
	
	public static VirtualCurrencyPack SunstonePack6500 = new VirtualCurrencyPack(
		"Shop.Sunstone.6500",
		string.Empty,
		SUNSTONE_PACK_6500_ID,
		0,
		SUNSTONE_CURRENCY_ITEM_ID,
		new PurchaseWithMarket(SUNSTONE_PACK_6500_ID, 44.99)
	);

	public static VirtualCurrencyPack SunstonePack15000 = new VirtualCurrencyPack(
		"Shop.Sunstone.15000",
		string.Empty,
		SUNSTONE_PACK_15000_ID,
		0,
		SUNSTONE_CURRENCY_ITEM_ID,
		new PurchaseWithMarket(SUNSTONE_PACK_15000_ID, 64.99)
	);
	
	public static VirtualCurrencyPack SunstonePack50000 = new VirtualCurrencyPack(
		"Shop.Sunstone.50000",
		string.Empty,
		SUNSTONE_PACK_50000_ID,
		0,
		SUNSTONE_CURRENCY_ITEM_ID,
		new PurchaseWithMarket(SUNSTONE_PACK_50000_ID, 84.99)
	);

	/// <summary>
	/// VIP packs follow the same shape as the regular sunstone packs, using the VIP product IDs and
	/// prices.
	/// </summary>
	public static VirtualCurrencyPack SunstonePackVIP200 = new VirtualCurrencyPack(
		"Shop.Sunstone.VIP.200",
		string.Empty,
		SUNSTONE_PACK_VIP_200_ID,
		0,
		SUNSTONE_CURRENCY_ITEM_ID,
		new PurchaseWithMarket(SUNSTONE_PACK_VIP_200_ID, 2.99)
	);

	public static VirtualCurrencyPack SunstonePackVIP300 = new VirtualCurrencyPack(
		"Shop.Sunstone.VIP.300",
		string.Empty,
		SUNSTONE_PACK_VIP_300_ID,
		0,
		SUNSTONE_CURRENCY_ITEM_ID,
		new PurchaseWithMarket(SUNSTONE_PACK_VIP_300_ID, 3.99)
	);

	public static VirtualCurrencyPack SunstonePackVIP700 = new VirtualCurrencyPack(
		"Shop.Sunstone.VIP.700",
		string.Empty,
		SUNSTONE_PACK_VIP_700_ID,
		0,
		SUNSTONE_CURRENCY_ITEM_ID,
		new PurchaseWithMarket(SUNSTONE_PACK_VIP_700_ID, 7.99)
	);
	
	public static VirtualCurrencyPack SunstonePackVIP1300 = new VirtualCurrencyPack(
		"Shop.Sunstone.VIP.1300",
		string.Empty,
		SUNSTONE_PACK_VIP_1300_ID,
		0,
		SUNSTONE_CURRENCY_ITEM_ID,
		new PurchaseWithMarket(SUNSTONE_PACK_VIP_1300_ID, 7.99)
	);
	
	public static VirtualCurrencyPack SunstonePackVIP2600 = new VirtualCurrencyPack(
		"Shop.Sunstone.VIP.2600",
		string.Empty,
		SUNSTONE_PACK_VIP_2600_ID,
		0,
		SUNSTONE_CURRENCY_ITEM_ID,
		new PurchaseWithMarket(SUNSTONE_PACK_VIP_2600_ID, 19.99)
	);
	
	public static VirtualCurrencyPack SunstonePackVIP7000 = new VirtualCurrencyPack(
		"Shop.Sunstone.VIP.7000",
		string.Empty,
		SUNSTONE_PACK_VIP_7000_ID,
		0,
		SUNSTONE_CURRENCY_ITEM_ID,
		new PurchaseWithMarket(SUNSTONE_PACK_VIP_7000_ID, 34.99)
	);

	public static VirtualCurrencyPack SunstonePackVIP16000 = new VirtualCurrencyPack(
		"Shop.Sunstone.VIP.16000",
		string.Empty,
		SUNSTONE_PACK_VIP_16000_ID,
		0,
		SUNSTONE_CURRENCY_ITEM_ID,
		new PurchaseWithMarket(SUNSTONE_PACK_VIP_16000_ID, 49.99)
	);
	
	public static VirtualCurrencyPack SunstonePackVIP52000 = new VirtualCurrencyPack(
		"Shop.Sunstone.VIP.52000",
		string.Empty,
		SUNSTONE_PACK_VIP_52000_ID,
		0,
		SUNSTONE_CURRENCY_ITEM_ID,
		new PurchaseWithMarket(SUNSTONE_PACK_VIP_52000_ID, 64.99)
	);

	/// <summary>
	/// Light packs are paid for in sunstones through PurchaseWithVirtualItem. For example, buying
	/// LightPack5000 spends 70 from the currency_sunstone balance, and the pack itself targets
	/// currency_light.
	/// </summary>
	public static VirtualCurrencyPack LightPack5000 = new VirtualCurrencyPack(
		"Shop.Light.5000",
		string.Empty,
		LIGHT_PACK_5000_ID,
		0,
		LIGHT_CURRENCY_ITEM_ID,
		new PurchaseWithVirtualItem(SUNSTONE_CURRENCY_ITEM_ID, 70)
	);
	
	public static VirtualCurrencyPack LightPack10000 = new VirtualCurrencyPack(
		"Shop.Light.10000",
		string.Empty,
		LIGHT_PACK_10000_ID,
		0,
		LIGHT_CURRENCY_ITEM_ID,
		new PurchaseWithVirtualItem(SUNSTONE_CURRENCY_ITEM_ID, 90)
	);
	
	public static VirtualCurrencyPack LightPack20000 = new VirtualCurrencyPack(
		"Shop.Light.20000",
		string.Empty,
		LIGHT_PACK_20000_ID,
		0,
		LIGHT_CURRENCY_ITEM_ID,
		new PurchaseWithVirtualItem(SUNSTONE_CURRENCY_ITEM_ID, 150)
	);

	public static VirtualCurrencyPack LightPack50000 = new VirtualCurrencyPack(
		"Shop.Light.50000",
		string.Empty,
		LIGHT_PACK_50000_ID,
		0,
		LIGHT_CURRENCY_ITEM_ID,
		new PurchaseWithVirtualItem(SUNSTONE_CURRENCY_ITEM_ID, 190)
	);


	/// <summary>
	/// A LifetimeVG stays owned once bought. This one costs 150 sunstones.
	/// </summary>
	public static VirtualGood DoubleLightLifetime = new LifetimeVG(
		"Shop.DoubleLight",
		"You get double light",
		DOUBLE_LIGHT_LIFETIME_ID,
		new PurchaseWithVirtualItem(SUNSTONE_CURRENCY_ITEM_ID, 150)
	);
	
	public static VirtualGood UnlimitedEnergyLifetime = new LifetimeVG(
		"Shop.UnlimitedEnergy",
		"You dont use energy for flights",
		UNLIMITED_ENERGY_LIFETIME_ID,
		new PurchaseWithVirtualItem(SUNSTONE_CURRENCY_ITEM_ID, 150)
	);
	
	/// <summary>
	/// The combined good costs 200 sunstones. Buying the two single goods separately costs 150 +
	/// 150 = 300.
	/// </summary>
	public static VirtualGood DoubleLightUnlimitedEnergyLifetime = new LifetimeVG(
		"Shop.DoubleLightUnlimitedEnergy",
		"You get double light and you dont use energy for flights",
		DOUBLE_LIGHT_UNLIMITED_ENERGY_LIFETIME_ID,
		new PurchaseWithVirtualItem(SUNSTONE_CURRENCY_ITEM_ID, 200)
	);

	/// <summary>
	/// VIP membership is the only good bought with real money: it goes through the market under
	/// product vip_membership at 19.99.
	/// </summary>
	public static VirtualGood VIPLifetime = new LifetimeVG(
		"Shop.VIP", 
		"VIP membership",
		VIP_LIFETIME_ID,
		new PurchaseWithMarket(VIP_LIFETIME_ID, 19.99)
	);

	/// <summary>
	/// The category holds item IDs, not objects. Its four entries are the same four goods that
	/// GetGoods returns.
	/// </summary>
	public static VirtualCategory LifetimeCategory = new VirtualCategory(
		"Lifetime", new List<string>(new string[] {
			DOUBLE_LIGHT_LIFETIME_ID,
			UNLIMITED_ENERGY_LIFETIME_ID,
			DOUBLE_LIGHT_UNLIMITED_ENERGY_LIFETIME_ID,
			VIP_LIFETIME_ID
		})
	);

	#region IStoreAssets implementation
	/// <summary>
	/// Reports a constant version number to the framework, so every call gives the same value.
	/// </summary>
	public int GetVersion()
	{
		return 0;
	}
	
	/// <summary>
	/// Each call builds a new array, but its elements are the same shared static currency objects
	/// every time.
	/// </summary>
	public VirtualCurrency[] GetCurrencies ()
	{
		return new VirtualCurrency[]{ SunStoneCurrency, LightCurrency};
	}
	
	public VirtualGood[] GetGoods()
	{
		return new VirtualGood[]{
			DoubleLightLifetime,
			UnlimitedEnergyLifetime,
			DoubleLightUnlimitedEnergyLifetime,
			VIPLifetime
		};
	}
	
	/// <summary>
	/// Returns all twenty packs: eight regular sunstone packs, eight VIP sunstone packs, then four
	/// light packs. A new pack field shows up in the store only once it is added here.
	/// </summary>
	public VirtualCurrencyPack[] GetCurrencyPacks()
	{
		return new VirtualCurrencyPack[] {
			SunstonePack160,
			SunstonePack250,
			SunstonePack600,
			SunstonePack1200,
			SunstonePack2500,
			SunstonePack6500,
			SunstonePack15000,
			SunstonePack50000,
			SunstonePackVIP200,
			SunstonePackVIP300,
			SunstonePackVIP700,
			SunstonePackVIP1300,
			SunstonePackVIP2600,
			SunstonePackVIP7000,
			SunstonePackVIP16000,
			SunstonePackVIP52000,
	        LightPack5000,
	        LightPack10000,
	        LightPack20000,
	        LightPack50000
		};
	}

	/// <summary>
	/// Only the lifetime category is exposed. Goods outside its ID list belong to no category.
	/// </summary>
	public VirtualCategory[] GetCategories ()
	{
		return new VirtualCategory[]{
			LifetimeCategory
		};
	}

	#endregion
}
