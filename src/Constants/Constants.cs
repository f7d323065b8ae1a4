/*
 * Key strings for persisted save data and player settings, plus the default graphics level.
 */
namespace Constants
{
    /// <summary>
    /// Keys used to store saved game state; every value except ALLREADY_DROPPED starts with
    /// "Save_".
    /// </summary>
    class Save
    {
        /// <summary>
        /// One const declaration lists every key, and changing a string value changes which stored
        /// entry that key addresses.
        /// </summary>
        public const string
        HAS_SAVE = "Save_HasSave",

        ENERGY_COUNT = "Save_EnergyCount",

        EQUIP_WEAPON = "Save_EquipWeapon",
        EQUIP_CAPE = "Save_EquipCape",
        EQUIP_ROBE = "Save_EquipRobe",
        EQUIP_LANTERN = "Save_EquipLantern",
        EQUIP_AMULET = "Save_EquipAmulet",
        EQUIP_RING = "Save_EquipRing",
        INVENTORY = "Save_Inventory",

        HERBALIST_RANK = "Save_HerbalistRank",
        HERBALIST_WORK = "Save_HerbalistWork",

        CLAN_HALL_WORK = "Save_ClanHallWork",
        CLAN_HALL_RANK = "Save_ClanHallRank",

        CLAN_UNLOCKED = "Save_ClanUnlocked_",

        LIGHTWEAVER_RANK = "Save_LightweaverRank",
        LIGHTWEAVER_WORK = "Save_LightweaverWork",

        UNLOCKED_ITEMS = "Save_UnlockedItems",
        MISSION_PROGRESS = "Save_MissionProgress",
        MESSAGES = "Save_Messages",
        SPELLS = "Save_Spells",

        CRYSTAL_VAULT_RANK = "Save_CrystalVaultRank",
        FENRENEX_RANK = "Save_FenreNexRank",

        SAGE_RANK = "Save_SageRank",
        SAGE_PURCHASED_PACKS = "Save_PurchasedPacks",

        FIRST_RUN = "Save_FirstRun",
        
        ENERGY_REFILL = "Save_EnergyRefill",

        BOOK = "Save_Book",

        ELIXIR_DROP = "Save_ElixirDrop",

        ALLREADY_DROPPED = "AllreadyDroped";

    }

    class Settings
    {
        /// <summary>
        /// Keys for stored player settings; GRAPHICS is read through SecuredStorage in
        /// CameraGraphicsSettings.
        /// </summary>
        public const string
            EFFECTS_VOLUME = "Settings_EffectsVolume",
            MUSIC_VOLUME = "Settings_MusicVolume",
            LANGUAGE = "Settings_Language",
            GRAPHICS = "Settings_Graphics";

        /// <summary>
        /// Fallback for settings reads; as a graphics level it selects the middle tier in
        /// CameraGraphicsSettings.
        /// </summary>
        public const float DEFAULT_LEVEL = 0.5f;
    }
}
