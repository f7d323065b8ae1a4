/*
 * Designer asset holding the item catalogue for each category, which Items.Init copies into lists,
 * plus starting equipment, currencies, energy settings and other economy numbers.
 */
using System;
using UnityEngine;

public class ItemData : ScriptableObject
{
    /// <summary>
    /// One string per equipment slot; there is no Elixir slot here.
    /// </summary>
    [Serializable]
    public class Equip
    {
        public String Weapon;
        public String Cape;
        public String Robe;
        public String Lantern;
        public String Amulet;
        public String Ring;
    }

	public Item[] Weapons;
	public Item[] Capes;
	public Item[] Robes;
	public Item[] Lanterns;
    public Item[] Amulets;
    public Item[] Rings;
    public Item[] Elixirs;
    
    public Equip DefaultEquip;
    public int DefaultLight;
    public int DefaultSunStones;
    public int DefaultEnergy;
    public int MaximumEnergy;
    public int EnergyRefillDelay;
    public float ItemDissolveRewardRatio;
    public int StoryReplayCost;

    public String[] DefaultInventory;
    public int[] CrystalVaultMaximumLight;
}
