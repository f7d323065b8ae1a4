/*
 * Runtime item catalogue and unlock record. Init copies each category array from an ItemData asset
 * into a list, and lookups search those lists by unique identifier and hand back new Item copies,
 * so callers can change Rank or Count without touching the template. Unlocks are identifier/rank
 * pairs, loaded from storage as JSON on first use and cached in m_UnlockedItems. They are written
 * back only when a call raises a rank or adds an entry.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LitJson;
using SmartLocalization;

public class Items
{
	public List<Item> Weapons;
	public List<Item> Capes;
	public List<Item> Robes;
	public List<Item> Lanterns;
    public List<Item> Amulets;
    public List<Item> Rings;
    public List<Item> Elixirs;

    /// <summary>
    /// Null until the first GetUnlockedItems call; after that it is the one list that every unlock
    /// query reads and writes.
    /// </summary>
    private List<SavedItem> m_UnlockedItems;

	/// <summary>
	/// The lists hold the same Item objects as the asset arrays; only the list containers are new.
	/// Init must run before any lookup, because the lists start out null.
	/// </summary>
	public void Init(ItemData itemData)
	{
		Weapons = new List<Item>(itemData.Weapons);
		Capes = new List<Item>(itemData.Capes);
		Robes = new List<Item>(itemData.Robes);
		Lanterns = new List<Item>(itemData.Lanterns);
        Amulets = new List<Item>(itemData.Amulets);
        Rings = new List<Item>(itemData.Rings);
        Elixirs = new List<Item>(itemData.Elixirs);
	}

	// Gets the item and returns a copy of it
	public Item GetItem(string itemName, Item.Category category)
	{
		// A null or empty name returns null before any category lookup.
		if (string.IsNullOrEmpty(itemName))
		{
			return null;
		}

		List<Item> itemList = GetItems(category);
		if (itemList == null)
		{
			return null;
		}

		// Linear search; if identifiers are duplicated, the first one in list order wins.
		foreach (Item item in itemList)
		{
			if (item.UniqueIdentifier == itemName)
			{
				// Returns a copy so the catalogue entry keeps its original Rank and Count.
				return new Item(item);
			}
		}

		return null;
	}

	private List<Item> GetItems(Item.Category category)
	{
		// None returns null without logging; only a value outside the enum reaches the error log
		// below.
		if (category == Item.Category.None)
		{
			return null;
		}
        else if (category == Item.Category.Amulet)
        {
            return Amulets;
        }
        else if (category == Item.Category.Cape)
        {
            return Capes;
        }
        else if (category == Item.Category.Lantern)
        {
            return Lanterns;
        }
        else if (category == Item.Category.Ring)
        {
            return Rings;
        }
        else if (category == Item.Category.Robe)
        {
            return Robes;
        }
        else if (category == Item.Category.Weapon)
        {
            return Weapons;
        }
        else if (category == Item.Category.Elixir)
        {
            return Elixirs;
        }
		Debug.LogError("Attempt to get items of unknown/none category.");
		return null;
	}

    public Item Find(string itemUniqueIdentifier)
    {
        if (string.IsNullOrEmpty(itemUniqueIdentifier))
        {
            return null;
        }

        // Categories are tried in this fixed order, so an identifier found in two categories
        // resolves to whichever comes first among Amulet, Cape, Lantern, Ring, Robe, Weapon and
        // Elixir.
        Item item = Find(itemUniqueIdentifier, Item.Category.Amulet);
        if (item == null) item = Find(itemUniqueIdentifier, Item.Category.Cape);
        if (item == null) item = Find(itemUniqueIdentifier, Item.Category.Lantern);
        if (item == null) item = Find(itemUniqueIdentifier, Item.Category.Ring);
        if (item == null) item = Find(itemUniqueIdentifier, Item.Category.Robe);
        if (item == null) item = Find(itemUniqueIdentifier, Item.Category.Weapon);
        if (item == null) item = Find(itemUniqueIdentifier, Item.Category.Elixir);

        // The result is a new Item, separate from the catalogue entry.
        return item == null ? null : new Item(item);
    }

    public Item Find(string itemUniqueIdentifier, Item.Category category)
    {
        if (string.IsNullOrEmpty(itemUniqueIdentifier))
        {
            return null;
        }

        if (category == Item.Category.None)
        {
            return null;
        }

        // Each case scans only its own list; any other category falls through to null.
        switch (category)
        {
            case Item.Category.Amulet:
                for (int i = 0; i < Amulets.Count; i++)
                {
                    if (Amulets[i].UniqueIdentifier == itemUniqueIdentifier)
                        return new Item(Amulets[i]);
                }
                break;
            case Item.Category.Cape:
                for (int i = 0; i < Capes.Count; i++)
                {
                    if (Capes[i].UniqueIdentifier == itemUniqueIdentifier)
                        return new Item(Capes[i]);
                }
                break;
            case Item.Category.Lantern:
                for (int i = 0; i < Lanterns.Count; i++)
                {
                    if (Lanterns[i].UniqueIdentifier == itemUniqueIdentifier)
                        return new Item(Lanterns[i]);
                }
                break;
            case Item.Category.Ring:
                for (int i = 0; i < Rings.Count; i++)
                {
                    if (Rings[i].UniqueIdentifier == itemUniqueIdentifier)
                        return new Item(Rings[i]);
                }
                break;
            case Item.Category.Robe:
                for (int i = 0; i < Robes.Count; i++)
                {
                    if (Robes[i].UniqueIdentifier == itemUniqueIdentifier)
                        return new Item(Robes[i]);
                }
                break;
            case Item.Category.Weapon:
                for (int i = 0; i < Weapons.Count; i++)
                {
                    if (Weapons[i].UniqueIdentifier == itemUniqueIdentifier)
                        return new Item(Weapons[i]);
                }
                break;
            case Item.Category.Elixir:
                for (int i = 0; i < Elixirs.Count; i++)
                {
                    if (Elixirs[i].UniqueIdentifier == itemUniqueIdentifier)
                        return new Item(Elixirs[i]);
                }
                break;
            default:
                break;
        }

        return null;
    }

	public bool IsItemUnlocked(Item item)
	{
		return IsItemUnlocked(item.UniqueIdentifier, item.Rank);
	}

	public bool IsItemUnlocked(string ItemUniqueIdentifier, int rank)
	{
		List<SavedItem> unlockedItems = GetUnlockedItems();
		foreach (SavedItem savedItem in unlockedItems)
		{
			// An unlock covers its rank and every lower one: a saved Rnk of 2 makes ranks 0, 1 and
			// 2 count as unlocked, but not rank 3.
			if (savedItem.ID == ItemUniqueIdentifier && savedItem.Rnk >= rank)
			{
				return true;
			}
		}
		return false;
	}

	public void UnlockItem(Item itemToUnlock)
	{
		UnlockItem(itemToUnlock.UniqueIdentifier, itemToUnlock.Rank);
	}

	public void UnlockItem(string ItemUniqueIdentifier, int rank)
	{
		List<SavedItem> unlockedItems = GetUnlockedItems();
		bool changed = false;
		bool found = false;
		// The loop stops at the first entry with a matching identifier.
		foreach (SavedItem savedItem in unlockedItems)
		{
			if (savedItem.ID == ItemUniqueIdentifier)
			{
				found = true;
				// Ranks only rise; unlocking rank 1 when rank 3 is saved changes nothing and
				// writes nothing.
				if (savedItem.Rnk < rank)
				{
					savedItem.Rnk = rank;
					changed = true;
				}
				break;
			}
		}
		if (!found)
		{
			unlockedItems.Add(new SavedItem {ID = ItemUniqueIdentifier, Rnk = rank});
			changed = true;
		}
		// Storage is written only when something changed, so repeated unlocks cause no write.
		if (changed)
		{
			SaveUnlockedItems(unlockedItems);
		}
	}

	private List<SavedItem> GetUnlockedItems()
	{
		// After the first load, the cached list is returned and storage is not read again.
		if (m_UnlockedItems != null)
		{
			return m_UnlockedItems;
		}
		var serializedData = SecuredStorage.GetString("Save_UnlockedItems", string.Empty);
		// Missing or empty saved data, or JSON that maps to null, leaves an empty list.
		if (!string.IsNullOrEmpty(serializedData))
		{
			m_UnlockedItems = JsonMapper.ToObject<List<SavedItem>>(serializedData);
		}
		if (m_UnlockedItems == null)
		{
			m_UnlockedItems = new List<SavedItem>();
		}
		return m_UnlockedItems;
	}

	private void SaveUnlockedItems(List<SavedItem> items)
	{
		// The cache is replaced before the write, so later reads use the same list that was saved.
		m_UnlockedItems = items;
		SecuredStorage.SetString("Save_UnlockedItems", JsonMapper.ToJson(items));
	}
}
