/*
 * Picks itself up the moment it enters, with no player, so the event, sound and leave run
 * immediately.
 */
using UnityEngine;

public sealed class DropSparks : Drop
{
    public int Amount;

    public override void OnEnter()
    {
        base.OnEnter();

        Pickup(null);
    }
}
