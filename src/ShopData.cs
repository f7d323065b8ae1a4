/*
 * ScriptableObject holding the shop's pack lists by category, plus static helpers for pack
 * availability and for purchased pack IDs. Those IDs are kept as a JSON string array in
 * SecuredStorage under "Save_PurchasedPacks". SavePurchasedPack reads that list through
 * GetPurchasedPackIDs, appends to it and writes it back.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using SmartLocalization;
using LitJson;

/*
 * Shop Data ScriptableObject
 * 
 * Reads JSON Data with Packs for the Shop to show
 * 
 */

public class ShopData : ScriptableObject
{
    /// <summary>
    /// One shop entry: identity and display data, a sunstone price, an availability Condition and a
    /// Content payload.
    /// </summary>
    [System.Serializable]
    public class ShopPack
    {
        public string ID;
        public string Name;
        public string Description;
        public Sprite GUIImage;
        public string ShopID;
        public int SunStonePrice;
        public Condition Condition;
        public string[] LockedBy;
        public string[] UnlockedBy;
        public Content Content;
    }

    [System.Serializable]
    public class Content
    {
        public int Light;
        public int SunStones;
        public int Energy;
        public string[] Items;
        public bool DoubleLight;
        public bool NoEnergy;
    }

    [Header("---- Permanent Packs ------------")]
    public List<ShopPack> PermanentPacks;
    
    [Header("---- Sunstone Packs ------------")]
    public List<ShopPack> SunstonePacks;

    [Header("---- Light Packs ------------")]
    public List<ShopPack> LightPacks;

    [Header("---- Set Packs ------------")]
    public List<ShopPack> SetPacks;

    [Header("---- VIP Packs ------------")]
    public List<ShopPack> VIPPacks;
    
    public static bool IsPackAvailable(ShopPack pack)
    {        
        // This one pack is hidden once the user has both DoubleLight and NoEnergy; every other
        // pack depends only on its Condition.
        if(pack.ShopID == "double_light_unlimited_energy" && Game.User.DoubleLight && Game.User.NoEnergy)
        {
            return false;
        }

        return pack.Condition.IsMet();        
    }

    public static List<string> GetPurchasedPackIDs()
    {
        string json = SecuredStorage.GetString ("Save_PurchasedPacks", string.Empty);
        List<string> packIDs = new List<string> ();
        // A missing entry or a null parse both return a new empty list, so callers can add to the
        // result.
        if (string.IsNullOrEmpty (json))
            return new List<string>();
        packIDs = JsonMapper.ToObject<List<string>>(json);
        if (packIDs == null)
            return new List<string>();
        return packIDs;
    }

    public static void SavePurchasedPack(ShopPack pack)
    {
        List<string> packIDs = GetPurchasedPackIDs();
        // Duplicates are ignored, and storage is rewritten only when a new ID is added.
        if (!packIDs.Contains(pack.ID))
        {
            packIDs.Add(pack.ID);
            SecuredStorage.SetString("Save_PurchasedPacks", JsonMapper.ToJson(packIDs));
        }
    }
}
