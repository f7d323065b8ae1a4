/*
 * Ties the Sage rank to its level table and handles shop purchases through the Soomla store. Buy
 * remembers the requested pack and asks StoreInventory to buy that pack's store item. When the
 * store reports an item purchase, the remembered pack is granted and PurchaseSuccess is raised. A
 * cancelled market purchase raises PurchaseCancelled with the same pack. Subscriptions are made in
 * Init and removed in the finalizer.
 */
using UnityEngine;
using System.Collections.Generic;
using Soomla.Store;
using LitJson;

public class Sage : RankedWorker
{
	public override string RankSavePath
	{
		get
		{
			return "Save_SageRank";
		}
	}
	
	public override WorkersData.WorkerData WorkerData
	{
		get
		{
			return Game.WorkerLevels.Sage;
		}
	}

	public ShopData.ShopPack PurchaseItem;

	public System.Action<ShopData.ShopPack> PurchaseSuccess;
	public System.Action<ShopData.ShopPack> PurchaseCancelled;

	public override void Init ()
	{
		base.Init ();

		// Init runs again on a cloud restore: the old subscriptions are dropped first, so each
		// purchase event is delivered once.
		StoreEvents.OnMarketPurchase -= onMarketPurchase;
		StoreEvents.OnItemPurchased -= onItemPurchase;
		StoreEvents.OnMarketPurchaseCancelled -= onMarketPurchaseCancelled;
		StoreEvents.OnMarketPurchase += onMarketPurchase;
		StoreEvents.OnItemPurchased += onItemPurchase;
		StoreEvents.OnMarketPurchaseCancelled += onMarketPurchaseCancelled; 
	}


	~Sage()
	{
		StoreEvents.OnMarketPurchase -= onMarketPurchase;
		StoreEvents.OnItemPurchased -= onItemPurchase;
		StoreEvents.OnMarketPurchaseCancelled -= onMarketPurchaseCancelled; 
	}

	void onMarketPurchase( PurchasableVirtualItem itm, string payload, Dictionary<string, string> extra )
	{

	}

	void onItemPurchase( PurchasableVirtualItem itm, string payload )
	{
		// Grants PurchaseItem, the pack last passed to Buy, and not the item that the store
		// reports.
		GivePack( PurchaseItem );

		if( PurchaseSuccess != null )
			PurchaseSuccess( PurchaseItem );
	}

	void onMarketPurchaseCancelled( PurchasableVirtualItem obj )
	{
		if( PurchaseCancelled != null )
			PurchaseCancelled( PurchaseItem );
	}

	public void GivePack( ShopData.ShopPack pack )
	{
		Game.User.GiveLight( pack.Content.Light );
		Game.User.GiveSunStones( pack.Content.SunStones );
		Game.User.Energy += pack.Content.Energy;
		// The OR keeps these flags on for good: a pack can turn them on but never off.
		Game.User.DoubleLight = Game.User.DoubleLight || pack.Content.DoubleLight;
		Game.User.NoEnergy = Game.User.NoEnergy || pack.Content.NoEnergy;
		
		foreach( string itemID in pack.Content.Items )
		{
			Item newItem = Game.Items.Find(itemID);
			// Item IDs that are not found in the catalogue are skipped.
			if( newItem != null )
				Game.User.Inventory.AddItem( newItem );
		}
		
		foreach( ShopData.ShopPack onePack in Game.ShopData.SetPacks )
		{
			// Only packs listed in SetPacks are recorded as purchased.
			if( pack.ID == onePack.ID )
				ShopData.SavePurchasedPack( pack );
		}
		Game.User.Save();
	}

	public void Buy( ShopData.ShopPack pack )
	{
		// Stored before buying so that the purchase callbacks know which pack to grant.
		PurchaseItem = pack;

		try
		{
			StoreInventory.BuyItem( pack.ShopID );
		}
		catch(VirtualItemNotFoundException)
		{
			Debug.LogError( "Virtual item " + pack.ShopID + " not found." );
		}
		catch(InsufficientFundsException)
		{

		}
	}
}
