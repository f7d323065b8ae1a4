/*
 * A drop for a spell part. It is valid only when the spell found by SpellClan and SpellSaveID
 * exists and is still locked. The Spell property is looked up again in both IsValid and Pickup, so
 * OnPickuUp subscribers read the current spell.
 */
using UnityEngine;

public sealed class DropSpellPart : Drop
{
    public SpellData.Spell Spell { get; private set; }

    public E_FireFlyClan SpellClan;
    public string SpellSaveID;

    protected override void Pickup(Player player)
    {
        Spell = Game.Spells.GetSpell(SpellClan, SpellSaveID);
        base.Pickup(player);
    }

    public override bool IsValid()
    {
        Spell = Game.Spells.GetSpell(SpellClan, SpellSaveID);

        if (Spell == null || Spell.IsLocked == false)
        {
            return false;
        }
        return base.IsValid();
    }
}
