/*
 * Collects what the player picks up during play by listening to the static pickup event: items,
 * spell parts and item unlocks are appended to lists, and light amounts are summed. The properties
 * return the lists themselves, so readers see later pickups and any change they make affects the
 * stored list.
 */
using System.Collections.Generic;
using UnityEngine;

public class PickupManager : MonoBehaviour
{
    public int PickedUpLight { get; private set; }

    private List<DropItemData> m_PickedItems = new List<DropItemData>();

    public List<DropItemData> PickedItems
    {
        get { return m_PickedItems; }
    }

    private List<SavedItem> m_PickedItemUnlocks = new List<SavedItem>();

    public List<SavedItem> PickedItemUnlocks
    {
        get { return m_PickedItemUnlocks; }
    }

    private List<SpellData.Spell> m_PickedSpellParts = new List<SpellData.Spell>();

    public List<SpellData.Spell> PickedSpellParts
    {
        get { return m_PickedSpellParts; }
    }


    public void Awake()
    {

        // The handler is removed in OnDestroy, because a static event would otherwise keep calling
        // this instance.
        Drop.OnPickuUp += OnDropPickup;

        PickedUpLight = 0;
    }

    public void OnDestroy()
    {
        Drop.OnPickuUp -= OnDropPickup;
     }

    /// <summary>
    /// Checks the drop's type in turn and stores the payload of the first match; a drop of none of
    /// these types is ignored.
    /// </summary>
    private void OnDropPickup(Drop drop)
    {
        if ((drop as DropItem) != null)
        {
            m_PickedItems.Add((drop as DropItem).DroppedItem);
        }
        else if ((drop as DropSpellPart) != null)
        {
            m_PickedSpellParts.Add((drop as DropSpellPart).Spell);
        }
        else if ( (drop as DropItemUnlock) != null )
        {
            m_PickedItemUnlocks.Add((drop as DropItemUnlock).Item);
        }
        else if ((drop as DropLight) != null)
        {
            PickedUpLight += (drop as DropLight).Amount;
        }
    }
}
