/*
 * Valid only while the item's ID at rank Rnk is not yet unlocked.
 */
using UnityEngine;


public sealed class DropItemUnlock : Drop
{
    public SavedItem Item;

    public override bool IsValid()
    {
        if (Game.Items.IsItemUnlocked(Item.ID, Item.Rnk))
        {
            return false;
        }

        return base.IsValid();
    }
}
