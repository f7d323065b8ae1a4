/*
 * Plain data holder for one finished flight: light earned, kills, spell casts, picked items,
 * unlocks and spell parts, and whether the player died.
 */
using System.Collections.Generic;

public class MissionResult
{
	public bool HasSomethingToClaim;

	public int LightForScore;
	public int CollectedLight;
	public int EnemiesKilled;
    public int GreenSpellCasts;
    public int BlueSpellCasts;

	public List<DropItemData> PickedItems;
    public List<SavedItem> PickedItemUnlocks;
    public List<SpellData.Spell> PickedSpellParts;

	public bool PlayerDead;
}
