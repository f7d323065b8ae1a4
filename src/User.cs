/*
 * Holds the player's state: Light and Sunstone balances read from store currencies, an energy
 * counter with a timed refill, equipped items, the inventory and a list of dropped ids. Init must
 * run first: it links the store, derives the NoEnergy and DoubleLight flags, initialises inventory
 * and equipment, then loads or resets the user's own values and starts the refill coroutine.
 * Changes only set dirty flags, and Update raises LightChanged, SunStonesChanged and EnergyChanged
 * at most once each per call. Save writes every part plus the Save_HasSave flag that each Load
 * checks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using LitJson;
using System.Linq;
using Soomla.Store;

public class User
{
    /// <summary>
    /// UTC time of the next single energy refill, advanced by the refill coroutine.
    /// </summary>
    public DateTime NextEnergyRefill { get { return m_NextEnergyRefill; } }

    public int MaxEnergy { get; private set; }

    /// <summary>
    /// Zero until Init has fetched the currency, the store balance after that.
    /// </summary>
    public int Light
    {
        get
        {
            if (m_LightCurrency != null)
                return m_LightCurrency.GetBalance();
            return 0;
        }
    }
    public int SunStones
    {
        get
        {
            if (m_SunStoneCurrency != null)
                return m_SunStoneCurrency.GetBalance();
            return 0;
        }
    }
    /// <summary>
    /// Only a drop from exactly full starts a new refill timer at now plus the refill delay;
    /// further drops below full keep the running timer. Every set marks energy dirty, even when the
    /// value is unchanged.
    /// </summary>
    public int Energy
    {
        get { return m_Energy; }
        set
        {
            if (m_Energy == MaxEnergy && value < m_Energy)
            {
                m_NextEnergyRefill = DateTime.UtcNow.AddSeconds(Game.ItemData.EnergyRefillDelay);
                SecuredStorage.SetString("Save_EnergyRefill", m_NextEnergyRefill.ToString());
            }

            m_Energy = value;
            m_EnergyChanged = true;
        }
    }

    /// <summary>
    /// Raised from Update with the current value, not at the moment of change.
    /// </summary>
    public System.Action<int> LightChanged;
    public System.Action<int> SunStonesChanged;
    public System.Action<int> EnergyChanged;

    /// <summary>
    /// Six slots, one per equipment category, each holding an item reference or null.
    /// </summary>
    [Serializable]
    public class UserEquip
    {
        #region variables
        [SerializeField] private Item m_Weapon;
        [SerializeField] private Item m_Cape;
        [SerializeField] private Item m_Robe;
        [SerializeField] private Item m_Lantern;
        [SerializeField] private Item m_Amulet;
        [SerializeField] private Item m_Ring;

        public System.Action<Item, Item.Category> EquipChanged;
        #endregion variables

        #region properies
        public Item Weapon { get { return m_Weapon; } }
        public Item Cape { get { return m_Cape; } }
        public Item Robe { get { return m_Robe; } }
        public Item Lantern { get { return m_Lantern; } }
        public Item Amulet { get { return m_Amulet; } }
        public Item Ring { get { return m_Ring; } }
        #endregion properies

        #region basic
        /// <summary>
        /// Loads saved slots, falling back to the default equipment when asked to or when no save
        /// exists.
        /// </summary>
        public void Init(ItemData gameData, bool loadDefaultValues = false)
        {
            if (loadDefaultValues || !Load())
            {
                LoadDefaultEquip(gameData);
            }
        }

        public void Update()
        { }
        #endregion basic

        #region save load
        /// <summary>
        /// Each slot is set from its saved id; an empty id is refused by EquipItem, leaving that
        /// slot as it was.
        /// </summary>
        private bool Load()
        {
            if (SecuredStorage.GetInt("Save_HasSave") == 1)
            {
                EquipItem(SecuredStorage.GetString("Save_EquipWeapon"), Item.Category.Weapon);
                EquipItem(SecuredStorage.GetString("Save_EquipCape"), Item.Category.Cape);
                EquipItem(SecuredStorage.GetString("Save_EquipRobe"), Item.Category.Robe);
                EquipItem(SecuredStorage.GetString("Save_EquipLantern"), Item.Category.Lantern);
                EquipItem(SecuredStorage.GetString("Save_EquipAmulet"), Item.Category.Amulet);
                EquipItem(SecuredStorage.GetString("Save_EquipRing"), Item.Category.Ring);
                return true;
            }
            return false;
        }

        /// <summary>
        /// An empty slot is written as an empty string, which Load skips.
        /// </summary>
        public void Save()
        {
            SecuredStorage.SetString("Save_EquipWeapon", (m_Weapon == null) ? "" : m_Weapon.UniqueIdentifier);
            SecuredStorage.SetString("Save_EquipCape", (m_Cape == null) ? "" : m_Cape.UniqueIdentifier);
            SecuredStorage.SetString("Save_EquipRobe", (m_Robe == null) ? "" : m_Robe.UniqueIdentifier);
            SecuredStorage.SetString("Save_EquipLantern", (m_Lantern == null) ? "" : m_Lantern.UniqueIdentifier);
            SecuredStorage.SetString("Save_EquipAmulet", (m_Amulet == null) ? "" : m_Amulet.UniqueIdentifier);
            SecuredStorage.SetString("Save_EquipRing", (m_Ring == null) ? "" : m_Ring.UniqueIdentifier);
        }

        /// <summary>
        /// All slots are cleared first, so a category without a default ends up empty.
        /// </summary>
        private void LoadDefaultEquip(ItemData gameData)
        {
            m_Weapon = null;
            m_Cape = null;
            m_Robe = null;
            m_Lantern = null;
            m_Amulet = null;
            m_Ring = null;

            EquipItem(gameData.DefaultEquip.Amulet, Item.Category.Amulet);
            EquipItem(gameData.DefaultEquip.Cape, Item.Category.Cape);
            EquipItem(gameData.DefaultEquip.Lantern, Item.Category.Lantern);
            EquipItem(gameData.DefaultEquip.Ring, Item.Category.Ring);
            EquipItem(gameData.DefaultEquip.Robe, Item.Category.Robe);
            EquipItem(gameData.DefaultEquip.Weapon, Item.Category.Weapon);
        }
        #endregion save load

        #region equip management
        /// <summary>
        /// Looks in the user's inventory first and then the game's item catalog; an unknown id or
        /// an item of another category is refused.
        /// </summary>
        public bool EquipItem(string itemUniqueIdentifier, Item.Category category)
        {
            if (string.IsNullOrEmpty(itemUniqueIdentifier))
                return false;

            Item item = Game.User.Inventory.GetItem(itemUniqueIdentifier, category);

            if (item == null)
                item = Game.Items.Find(itemUniqueIdentifier, category);

            if (item == null)
                return false;

            if (item.ItemCategory != category)
                return false;

            return EquipItem(item);
        }

        /// <summary>
        /// The slot is chosen by the item's own category, replacing whatever was there; a category
        /// outside the six is logged and refused, and EquipChanged is raised only on success.
        /// </summary>
        public bool EquipItem(Item item)
        {
            if (item == null)
                return false;

            switch (item.ItemCategory)
            {
                case Item.Category.Amulet:
                    m_Amulet = item;
                    break;
                case Item.Category.Cape:
                    m_Cape = item;
                    break;
                case Item.Category.Lantern:
                    m_Lantern = item;
                    break;
                case Item.Category.Ring:
                    m_Ring = item;
                    break;
                case Item.Category.Robe:
                    m_Robe = item;
                    break;
                case Item.Category.Weapon:
                    m_Weapon = item;
                    break;
                default:
                    Debug.LogError("Can't equip item " + item.UniqueIdentifier + " of category " + item.ItemCategory.ToString());
                    return false;
            }

            if (EquipChanged != null) EquipChanged(item, item.ItemCategory);
            return true;
        }

        /// <summary>
        /// Clears the slot without raising EquipChanged; None and categories outside the six do
        /// nothing.
        /// </summary>
        public void UnequipItem(Item.Category category)
        {
            if (category == Item.Category.None)
                return;

            switch (category)
            {
                case Item.Category.Amulet:
                    m_Amulet = null;
                    break;
                case Item.Category.Cape:
                    m_Cape = null;
                    break;
                case Item.Category.Lantern:
                    m_Lantern = null;
                    break;
                case Item.Category.Ring:
                    m_Ring = null;
                    break;
                case Item.Category.Robe:
                    m_Robe = null;
                    break;
                case Item.Category.Weapon:
                    m_Weapon = null;
                    break;
            }
        }

        /// <summary>
        /// Compares by reference, so a null argument matches any empty slot.
        /// </summary>
        public bool HasEquippedItem(Item item)
        {
            if (item == m_Amulet)
                return true;
            if (item == m_Cape)
                return true;
            if (item == m_Lantern)
                return true;
            if (item == m_Ring)
                return true;
            if (item == m_Robe)
                return true;
            if (item == m_Weapon)
                return true;

            return false;
        }

        /// <summary>
        /// Returns null for None or any category outside the six.
        /// </summary>
        public Item GetEquippedItem(Item.Category category)
        {
            if (category == Item.Category.None)
                return null;

            switch (category)
            {
                case Item.Category.Amulet:
                    return m_Amulet;
                case Item.Category.Cape:
                    return m_Cape;
                case Item.Category.Lantern:
                    return m_Lantern;
                case Item.Category.Ring:
                    return m_Ring;
                case Item.Category.Robe:
                    return m_Robe;
                case Item.Category.Weapon:
                    return m_Weapon;
            }
            return null;
        }
        #endregion equip management
    }
    #region variables
    private Soomla.Store.VirtualCurrency m_LightCurrency;
    private Soomla.Store.VirtualCurrency m_SunStoneCurrency;
    private int m_Energy;
    public UserEquip Equip = new UserEquip();
    public UserInventory Inventory = new UserInventory();
    /// <summary>
    /// Saved as JSON under its own key by Save and replaced by Load when a saved list exists.
    /// </summary>
    public System.Collections.Generic.List<string> AllreadyDropped = new System.Collections.Generic.List<string>();

    public bool NoEnergy;
    public bool DoubleLight;

    private bool m_LightChanged;
    private bool m_SunStoneChanged;
    private bool m_EnergyChanged;

    private DateTime m_NextEnergyRefill;
    #endregion

    /// <summary>
    /// Kept so Deinit can stop the refill loop.
    /// </summary>
    private Coroutine m_RefillCoroutine;

    #region basic
    /// <summary>
    /// Owning unlimited_energy, double_light_unlimited_energy or vip_membership sets NoEnergy;
    /// owning double_light, the combined item or vip_membership sets DoubleLight.
    /// </summary>
    public void Init(ItemData gameData, bool loadDefaultValues = false)
    {
        Soomla.Store.StoreEvents.OnCurrencyBalanceChanged += OnCurrencyBalanceChanged;

        m_LightCurrency = (VirtualCurrency)Soomla.Store.StoreInfo.GetItemByItemId("currency_light");
        m_SunStoneCurrency = (VirtualCurrency)Soomla.Store.StoreInfo.GetItemByItemId("currency_sunstone");

        bool unlimitedEnergy = Soomla.Store.StoreInventory.GetItemBalance("unlimited_energy") > 0;
        bool doubleLight = Soomla.Store.StoreInventory.GetItemBalance("double_light") > 0;
        bool doubleLightUnlimitedEnergy = Soomla.Store.StoreInventory.GetItemBalance("double_light_unlimited_energy") > 0;
        bool vip = Soomla.Store.StoreInventory.GetItemBalance("vip_membership") > 0;

        NoEnergy = unlimitedEnergy || doubleLightUnlimitedEnergy || vip;
        DoubleLight = doubleLight || doubleLightUnlimitedEnergy || vip;


        // Inventory and equipment load before the user's own values, and all three read the same
        // Save_HasSave flag.
        Inventory.Init(gameData, loadDefaultValues);
        Equip.Init(gameData, loadDefaultValues);
        MaxEnergy = gameData.MaximumEnergy;
        // Without a save, balances and energy are reset to the defaults and saved at once, which
        // also writes Save_HasSave.
        if (loadDefaultValues || !Load())
        {
            m_LightCurrency.ResetBalance(gameData.DefaultLight);
            m_SunStoneCurrency.ResetBalance(gameData.DefaultSunStones);
            Energy = gameData.DefaultEnergy;

            Save();
        }

        // A missing or unparsable refill time is replaced by now plus the refill delay.
        string nextEnergyRefillSaved = SecuredStorage.GetString("Save_EnergyRefill");
        if (!string.IsNullOrEmpty(nextEnergyRefillSaved))
        {
            if (!DateTime.TryParse(nextEnergyRefillSaved, out m_NextEnergyRefill))
            {
                m_NextEnergyRefill = DateTime.UtcNow.AddSeconds(Game.ItemData.EnergyRefillDelay);
            }
        }
        else
        {
            m_NextEnergyRefill = DateTime.UtcNow.AddSeconds(Game.ItemData.EnergyRefillDelay);
        }

        // With NoEnergy the refill coroutine never runs and energy is simply filled to the
        // maximum.
        if (!Game.User.NoEnergy)
        {
            m_RefillCoroutine = Game.Instance.StartCoroutine(RechargeEnergyCoroutine());
        }
        else
        {
            Energy = MaxEnergy;
        }

        // All three flags are set so the next Update sends the loaded values to listeners.
        m_LightChanged = true;
        m_SunStoneChanged = true;
        m_EnergyChanged = true;
    }

    /// <summary>
    /// Stops the refill coroutine and unsubscribes from store events, undoing what Init set up.
    /// </summary>
    public void Deinit()
    {
        if (m_RefillCoroutine != null)
        {
            Game.Instance.StopCoroutine(m_RefillCoroutine);
            m_RefillCoroutine = null;
        }
        Soomla.Store.StoreEvents.OnCurrencyBalanceChanged -= OnCurrencyBalanceChanged;
    }

    /// <summary>
    /// Balance changes from any source reaching this handler only mark the matching currency dirty;
    /// other currencies are ignored.
    /// </summary>
    void OnCurrencyBalanceChanged(VirtualCurrency virtualCurrency, int balance, int amountAdded)
    {
        if (virtualCurrency == m_LightCurrency)
        {
            m_LightChanged = true;
        }
        else if (virtualCurrency == m_SunStoneCurrency)
        {
            m_SunStoneChanged = true;
        }
    }

    /// <summary>
    /// Zero amounts are skipped; the flag is set so listeners are told on the next Update.
    /// </summary>
    public void GiveLight(int amount)
    {
        if (amount == 0)
            return;
        m_LightChanged = true;
        m_LightCurrency.Give(amount);
    }

    public void TakeLight(int amount)
    {
        if (amount == 0)
            return;
        m_LightChanged = true;
        m_LightCurrency.Take(amount);
    }

    /// <summary>
    /// Skipped when the balance already equals the amount, so no change is reported.
    /// </summary>
    public void SetLight(int amount)
    {
        if (amount == m_LightCurrency.GetBalance())
            return;
        m_LightCurrency.ResetBalance(amount);
        m_LightChanged = true;
    }

    public void GiveSunStones(int amount)
    {
        if (amount == 0)
            return;
        m_SunStoneChanged = true;
        m_SunStoneCurrency.Give(amount);
    }

    public void TakeSunStones(int amount)
    {
        if (amount == 0)
            return;
        m_SunStoneChanged = true;
        m_SunStoneCurrency.Take(amount);
    }

    public void SetSunStones(int amount)
    {
        if (amount == m_SunStoneCurrency.GetBalance())
            return;
        m_SunStoneCurrency.ResetBalance(amount);
        m_SunStoneChanged = true;
    }

    /// <summary>
    /// Raises the remaining seconds to the power 1 / CompleteRatio and truncates: with a ratio of
    /// 2, 3600 seconds cost 60.
    /// </summary>
    public int GetSpeedUpCost(float remainingSeconds)
    {
        return (int)Mathf.Pow(remainingSeconds, 1f / Game.WorkerLevels.CompleteRatio);
    }

    /// <summary>
    /// Polls every half second and catches up on missed intervals: the refill time advances one
    /// delay per step until it lies in the future, adding one energy per step while below the
    /// maximum. With a delay of 60 and a refill time 150 seconds past, three steps run, adding up
    /// to 3 energy.
    /// </summary>
    IEnumerator RechargeEnergyCoroutine()
    {
        WaitForSeconds wait = new WaitForSeconds(0.5f);
        while (true)
        {
            // recharge energy
            while (m_NextEnergyRefill < DateTime.UtcNow)
            {
                m_NextEnergyRefill = m_NextEnergyRefill.AddSeconds(Game.ItemData.EnergyRefillDelay);
                if (Energy < MaxEnergy)
                {
                    Energy++;
                    Save();
                }

                // The refill time is saved each step even when energy is full, so the timer keeps
                // advancing at the maximum.
                SecuredStorage.SetString("Save_EnergyRefill", m_NextEnergyRefill.ToString());
            }
            yield return wait;
        }
    }

    /// <summary>
    /// Delivers pending change events once per call, clearing each flag before its event so a
    /// handler that changes the value again is reported on the next call.
    /// </summary>
    public void Update()
    {
        Equip.Update();
        Inventory.Update();

        if (m_LightChanged)
        {
            m_LightChanged = false;
            if (LightChanged != null) LightChanged(Light);
        }
        if (m_SunStoneChanged)
        {
            m_SunStoneChanged = false;
            if (SunStonesChanged != null) SunStonesChanged(SunStones);
        }
        if (m_EnergyChanged)
        {
            m_EnergyChanged = false;
            if (EnergyChanged != null) EnergyChanged(m_Energy);
        }
    }
    #endregion basic

    #region save load
    /// <summary>
    /// Save_HasSave is written last, after energy, equipment, inventory and the dropped list.
    /// </summary>
    public void Save()
    {
        SecuredStorage.SetInt("Save_EnergyCount", m_Energy);
        Equip.Save();
        Inventory.Save();
        SecuredStorage.SetString("AllreadyDroped",JsonMapper.ToJson(AllreadyDropped));
        SecuredStorage.SetInt("Save_HasSave", 1);
    }

    /// <summary>
    /// Returns false without a save, so Init resets to defaults; the dropped list keeps its current
    /// value when none was saved.
    /// </summary>
    private bool Load()
    {
        if (SecuredStorage.GetInt("Save_HasSave") == 1)
        {
            Energy = SecuredStorage.GetInt("Save_EnergyCount");
            string savedData = SecuredStorage.GetString("AllreadyDroped");
            if (!string.IsNullOrEmpty(savedData))
            {
                AllreadyDropped = JsonMapper.ToObject<System.Collections.Generic.List<string>>(savedData);
            }
            return true;
        }
        return false;
    }
    #endregion

    /// <summary>
    /// Keeps non-elixir items as separate entries, and elixirs as one entry per id whose count is
    /// the amount held.
    /// </summary>
    [Serializable]
    public class UserInventory
    {
        #region variables
        private List<Item> m_Items = new List<Item>();
        private List<Item> m_Elixirs = new List<Item>();

        public System.Action InventoryChanged;
        /// <summary>
        /// Starts true, so the first Update after construction raises InventoryChanged.
        /// </summary>
        private bool m_InventoryChanged = true;
        #endregion

        #region properties
        /// <summary>
        /// Both return new lists, so adding or removing on the result does not change the
        /// inventory; the items in them are the same objects.
        /// </summary>
        public List<Item> Items { get { return new List<Item>(m_Items); } }
        public List<Item> Elixirs { get { return new List<Item>(m_Elixirs); } }
        #endregion

        /// <summary>
        /// Clears both lists before loading, so calling Init again does not duplicate items.
        /// </summary>
        public void Init(ItemData gameData, bool loadDefaultValues = false)
        {
            m_Items = new List<Item>();
            m_Elixirs = new List<Item>();

            if (loadDefaultValues || !Load())
            {
                LoadDefaultInventory(gameData);
            }
            m_InventoryChanged = true;
        }

        public void Update()
        {
            if (m_InventoryChanged)
            {
                m_InventoryChanged = false;
                if (InventoryChanged != null) InventoryChanged();
            }
        }

        #region get items
        /// <summary>
        /// The elixir category returns the elixir list; any other category filters the item list by
        /// category.
        /// </summary>
        public List<Item> GetItems(Item.Category category)
        {
            if (category == Item.Category.Elixir)
                return new List<Item>(m_Elixirs);
            return new List<Item>(m_Items.Where((item) => item.ItemCategory == category));
        }

        public List<Item> GetItems()
        {
            return new List<Item>(m_Items);
        }

        /// <summary>
        /// Elixirs match by id alone and ignore rank; other items match by id and, when rank is
        /// given, by rank too, returning the first hit.
        /// </summary>
        public Item GetItem(string ItemUniqueIdentifier, Item.Category category, int? rank = null)
        {
            if (category == Item.Category.Elixir)
            {
                foreach (Item item in m_Elixirs)
                {
                    if (item.UniqueIdentifier != ItemUniqueIdentifier)
                        continue;

                    return item;
                }
                return null;
            }

            foreach (Item item in m_Items)
            {
                if (item.UniqueIdentifier != ItemUniqueIdentifier)
                    continue;
                if ((rank.HasValue) && (rank != item.Rank))
                    continue;
                
                return item;
            }

            return null;
        }
        #endregion get items

        #region save load
        /// <summary>
        /// Items and elixirs go into one list of id, count and rank; Load separates them again by
        /// the category of the item Find returns.
        /// </summary>
        public void Save()
        {
            List<SavedItem> saveItems = new List<SavedItem>(m_Items.Count + m_Elixirs.Count);
            foreach (Item item in m_Items)
            {
                SavedItem savedItem = new SavedItem();
                savedItem.ID = item.UniqueIdentifier;
                savedItem.Cnt = item.Count;
                savedItem.Rnk = item.Rank;
                saveItems.Add(savedItem);
            }
            foreach (Item item in m_Elixirs)
            {
                SavedItem savedItem = new SavedItem();
                savedItem.ID = item.UniqueIdentifier;
                savedItem.Cnt = item.Count;
                savedItem.Rnk = item.Rank;
                saveItems.Add(savedItem);
            }

            SecuredStorage.SetString("Save_Inventory", JsonMapper.ToJson(saveItems));
        }

        /// <summary>
        /// Elixirs merge into an existing entry with the same id by adding counts; any other item
        /// is appended even if an equal one is present, and null is ignored.
        /// </summary>
        public void AddItem(Item itemToAdd)
        {
            if (itemToAdd == null)
                return;

            if (itemToAdd.ItemCategory == Item.Category.Elixir)
            {
                foreach (Item item in m_Elixirs)
                {
                    if (item.UniqueIdentifier == itemToAdd.UniqueIdentifier)
                    {
                        item.Count += itemToAdd.Count;
                        m_InventoryChanged = true;
                        return;
                    }
                }
                m_Elixirs.Add(itemToAdd);
            }
            else
            {
                m_Items.Add(itemToAdd);
            }
            m_InventoryChanged = true;
        }

        /// <summary>
        /// Elixirs are matched by id and lowered only while their count is above zero; other items
        /// are removed by reference, searching from the end and removing one match.
        /// </summary>
        public void RemoveItem(Item itemToRemove)
        {
            if (itemToRemove == null)
                return;

            if (itemToRemove.Count <= 0)
                return;

            if (itemToRemove.ItemCategory == Item.Category.Elixir)
            {
                foreach (Item item in m_Elixirs)
                {
                    if (item.UniqueIdentifier == itemToRemove.UniqueIdentifier)
                    {
                        if (item.Count > 0)
                        {
                            // Removing an elixir lowers its count but leaves the entry in the
                            // list, so its count can drop below zero.
                            item.Count -= itemToRemove.Count;
                            m_InventoryChanged = true;
                            return;
                        }
                    }
                }
            }
            else
            {
                for (int i = (m_Items.Count - 1); i >= 0; i--)
                {
                    if (m_Items[i] != itemToRemove)
                        continue;

                    m_Items.RemoveAt(i);
                    m_InventoryChanged = true;
                    break;
                }
            }
        }

        private bool Load()
        {
            // Returns false without a save flag or saved inventory text, letting Init load the
            // default inventory.
            if (SecuredStorage.GetInt("Save_HasSave") == 0)
                return false;

            
            string saveDataText = SecuredStorage.GetString("Save_Inventory");
            if (string.IsNullOrEmpty(saveDataText))
                return false;

            List<SavedItem> loadedItems = JsonMapper.ToObject<List<SavedItem>>(saveDataText);
            foreach (SavedItem savedItem in loadedItems)
            {
                // Each saved entry gets its count and rank copied onto the item Find returns
                // before it is added; an id the game no longer has is skipped.
                Item item = Game.Items.Find(savedItem.ID);
                if (item == null)
                    continue;
                item.Count = savedItem.Cnt;
                item.Rank = savedItem.Rnk;
                AddItem(item);
            }
            // A zero-count copy of every catalog elixir is added, so each one has an entry;
            // elixirs already loaded just get zero added to their count.
            foreach (Item item in Game.Items.Elixirs)
            {
                Item elixirItem = new Item(item);
                elixirItem.Count = 0;
                Game.User.Inventory.AddItem(elixirItem);
            }

            return true;
        }

        /// <summary>
        /// Ids that Find cannot resolve give null, which AddItem ignores.
        /// </summary>
        private void LoadDefaultInventory(ItemData gameData)
        {
            m_Items = new List<Item>();
            m_Elixirs = new List<Item>();

            foreach (string itemID in gameData.DefaultInventory)
            {
                Item itemToLoad = Game.Items.Find(itemID);
                AddItem(itemToLoad);
            }
        }
        #endregion save load
    }

    /// <summary>
    /// Sums the bonus of the current rank of each equipped item with BonusValues' own addition,
    /// skipping empty slots.
    /// </summary>
    public BonusValues GetUserStats()
    {
        BonusValues outBonus = new BonusValues();
        if (Equip.Weapon != null)
            outBonus += Equip.Weapon.CurrentRank.Bonus;
        if (Equip.Cape != null)
            outBonus += Equip.Cape.CurrentRank.Bonus;
        if (Equip.Robe != null)
            outBonus += Equip.Robe.CurrentRank.Bonus;
        if (Equip.Lantern != null)
            outBonus += Equip.Lantern.CurrentRank.Bonus;
        if (Equip.Amulet != null)
            outBonus += Equip.Amulet.CurrentRank.Bonus;
        if (Equip.Ring != null)
            outBonus += Equip.Ring.CurrentRank.Bonus;

        return outBonus;
    }
}
