/*
 * Reward gives Light and Sunstones to the user, then adds each received item to the inventory and
 * unlocks each listed item at its saved rank. SavedItem is the ID, count and rank entry that both
 * lists use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Reward
{
	#region Variables
    public int Light;
    public int Sunstone;
    public List<SavedItem> ItemsRecieved;
    public List<SavedItem> ItemsUnlocked;
    #endregion
    
    #region Methodes
    /// <summary>
    /// Give the reward
    /// </summary>
    public void Give()
    {
        Game.User.GiveLight(Light);
        Game.User.GiveSunStones(Sunstone);
        if (ItemsRecieved != null)
        {
            foreach (var item in ItemsRecieved)
            {
                Item foundItem = Game.Items.Find(item.ID);
                if (foundItem != null)
                {
                    // When the catalogue item is found, its rank and count are overwritten from
                    // the saved entry before it is added.
                    foundItem.Rank = item.Rnk;
                    foundItem.Count = item.Cnt;
                }
                Game.User.Inventory.AddItem(foundItem);
            }
        }

        if (ItemsUnlocked != null)
        {
            foreach (var item in ItemsUnlocked)
            {
                Game.Items.UnlockItem(item.ID, item.Rnk);
            }
        }
    }
    #endregion
}

[Serializable]
public class SavedItem
{
	#region Variables
    public string ID;
    public int Cnt;
    public int Rnk;
    #endregion
}
