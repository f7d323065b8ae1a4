using System;
using UnityEngine;

[Serializable]
public class ItemRank
{
	/// <summary>
	/// Item.Name falls back to lower ranks when this key is empty.
	/// </summary>
	public string Name; //this is the field that contains localization key (not actual name)
	public string Description; //this is the field that contains localization key (not actual description)
	public Item.Quality Quality;

    public Item.WorkValues Craft;
    public Item.WorkValues Upgrade;

    public BonusValues Bonus;

    public Sprite ItemSprite;
    public Sprite EquipSprite;
    public Texture FlightTexture;
    /// <summary>
    /// Leave as Color.clear to inherit the colour of a lower rank.
    /// </summary>
    public Color FlightColor;
}
