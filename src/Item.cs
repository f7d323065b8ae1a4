/*
 * Describes one item, either a catalogue template or a copy a player owns: its category,
 * identifier, stack count, current rank and per-rank data. Most display properties walk from the
 * current rank down to rank 0 and take the first rank that sets a value, so a higher rank only
 * needs to fill in what changes. Names and descriptions are stored as localization keys and
 * translated when read. A copy made by the copy constructor shares its rank array and prefab with
 * the source.
 */
using System;
using SmartLocalization;
using System.Text;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

[Serializable]
public class Item
{
	public enum Category
	{
		None,
		Weapon,
		Cape,
		Robe,
		Lantern,
		Amulet,
		Ring,
        Elixir
	}

	public enum Quality
	{
		Average,
		Good,
		Fine,
		Excellent,
		Superb,
		Epic,
        Legendary,
        Blessed
	}

    [Serializable]
    public class Price
    {
        public int Light;
        public int SunStone;
    }

    [Serializable]
    public class WorkValues
    {
        public Price Price;
        public int Time;
    }

    [HideInInspector]
	public Item.Category ItemCategory;

	public string UniqueIdentifier;
	public int Count = 1;

	/// <summary>
	/// Index into ItemRanks; it must stay within 0..ItemRanks.Length-1 for the rank properties to
	/// work.
	/// </summary>
	[HideInInspector]
	public int Rank;
    public ItemRank[] ItemRanks;

	public GameObject Prefab;

	/// <summary>
	/// Copies field by field; ItemRanks is an array, so the copy points at the same rank data, and
	/// only Rank and Count can change independently.
	/// </summary>
	public Item (Item copyFrom)
	{
		ItemCategory = copyFrom.ItemCategory;
		UniqueIdentifier = copyFrom.UniqueIdentifier;
		Count = copyFrom.Count;
		Rank = copyFrom.Rank;
        ItemRanks = copyFrom.ItemRanks;
		Prefab = copyFrom.Prefab;
	}
	
	public string Name
	{
		get
		{
			// Example: with Rank 2, an empty name at rank 2 and a key at rank 1, this returns the
			// translation of the rank 1 key; it returns null if no rank up to Rank has a name.
			for (int i = Rank; i >= 0; i--)
			{
				if (!string.IsNullOrEmpty(ItemRanks[i].Name))
				{
					return LanguageManager.Instance.GetTextValue(ItemRanks[i].Name);
				}
			}
			return null;
		}
	}

	public string Description
	{
		get
		{
			for (int i = Rank; i >= 0; i--)
			{
				if (!string.IsNullOrEmpty(ItemRanks[i].Description))
				{
					return LanguageManager.Instance.GetTextValue(ItemRanks[i].Description);
				}
			}
			return null;
		}
	}

	public Sprite ItemSprite
	{
		get
		{
			for (int i = Rank; i >= 0; i--)
			{
				if (ItemRanks[i].ItemSprite != null)
				{
					return ItemRanks[i].ItemSprite;
				}
			}
			return null;
		}
	}

	public Sprite EquipSprite
	{
		get
		{
			for (int i = Rank; i >= 0; i--)
			{
				if (ItemRanks[i].EquipSprite != null)
				{
					return ItemRanks[i].EquipSprite;
				}
			}
			return null;
		}
	}

	public Texture FlightTexture
	{
		get
		{
			for (int i = Rank; i >= 0; i--)
			{
				if (ItemRanks[i].FlightTexture != null)
				{
					return ItemRanks[i].FlightTexture;
				}
			}
			return null;
		}
	}

	public Color FlightColor
	{
		get
		{
			// Color.clear counts as unset here; if no rank up to Rank sets a colour, white is
			// returned.
			for (int i = Rank; i >= 0; i--)
			{
				if (ItemRanks[i].FlightColor != Color.clear)
				{
					return ItemRanks[i].FlightColor;
				}
			}
			return Color.white;
		}
	}

	public ItemRank NextRank
	{
		// With three ranks and Rank 2, the test 3 > 3 fails, so the top rank gives null.
		get { return ItemRanks.Length > Rank + 1 ? ItemRanks[Rank + 1] : null; }
	}

    /// <summary>
    /// Upgrade and Craft costs come from the current rank only, without the fallback walk.
    /// </summary>
    public Item.WorkValues Upgrade
    {
        get
        {
            return CurrentRank.Upgrade;
        }
    }

    public Item.WorkValues Craft
    {
        get
        {
            return CurrentRank.Craft;
        }
    }

    public ItemRank CurrentRank
    {
        get { return ItemRanks[this.Rank]; }
    }

	public override string ToString()
	{
		var builder = new StringBuilder();
		builder.Append(ItemCategory.ToString()).Append(" ").Append(UniqueIdentifier).Append(" ")
			.Append(Rank);
		return builder.ToString();
	}

    /// <summary>
    /// Calls to this method are removed at compile time unless the DBG symbol is defined.
    /// </summary>
    [Conditional("DBG")]
	public void VerifyRanks()
	{
		if (ItemRanks.Length == 0)
		{
			Debug.LogError("Item " + UniqueIdentifier + " does not have any ranks specified");
		}
	}
}
