/*
 * On pickup, sets the player's LightCharge to m_Amount, replacing the old value rather than adding
 * to it.
 */
using UnityEngine;

public sealed class DropLightcharge : Drop
{
    [SerializeField]
    private int m_Amount;

    protected override void Pickup(Player player)
    {
        player.LightCharge = m_Amount;
        base.Pickup(player);
    }
}
