/*
 * Adds Amount to the colliding player's Health, then runs the shared pickup.
 */
using UnityEngine;

public sealed class DropHealth : Drop
{
    public int Amount;

    protected override void Pickup(Player player)
    {
        player.Health += Amount;
        base.Pickup(player);
    }
}
