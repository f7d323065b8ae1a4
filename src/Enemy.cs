/*
 * At Awake, after the base setup, marks the NPC as an enemy in the hostile clan.
 */
using UnityEngine;

public class Enemy : NPC
{
    protected override void Awake()
    {
        base.Awake();

        IsEnemy = true;
        Clan = ActorClan.Hostile;
    }
}
