/*
 * An item drop that can be limited to a single drop. When DropOnlyOnce is set, the object's name
 * with any "(Clone)" suffix removed serves as its identity. IsValid rejects the drop if that name
 * is already in the user's AllreadyDropped list, and Awake stores the same name as
 * DroppedItem.DropID.
 */
using UnityEngine;

public sealed class DropItem : Drop
{
    public bool DropOnlyOnce = false;
    public DropItemData DroppedItem;

    public override bool IsValid()
    {
        if (DropOnlyOnce)
        {
            // The 7 removed characters are "(Clone)"; for example, "Gem(Clone)" becomes "Gem".
            var name = this.name.EndsWith("(Clone)") ? this.name.Substring(0, this.name.Length - 7) : this.name;

            if (Game.User.AllreadyDropped.Contains(name))
                return false;
        }

        return base.IsValid();
    }

    protected override void Awake()
    {
        base.Awake();

        if (DropOnlyOnce)
            DroppedItem.DropID = this.name.EndsWith("(Clone)") ? this.name.Substring(0, this.name.Length - 7) : this.name;
    }
}


/// <summary>
/// Saved item data plus the DropID that DropItem fills in, hidden from the inspector.
/// </summary>
[System.Serializable]
public class DropItemData : SavedItem
{
    [HideInInspector]
    public string DropID;
}
