/*
 * Holds the spell catalogue for six firefly clans, their unlock flags and their GUI backgrounds,
 * and persists player progress through SecuredStorage. Save writes one boolean per clan plus a
 * JSON object mapping clan name to spell SaveID to PartsFound, Rank and Selected. Load reads the
 * flags back, applies the JSON while m_Loading is set, then fills each clan's flight selection up
 * to MaxSelectedSpells. Each Spell raises Changed whenever PartsFound, Rank or IsSelectedForFlight
 * is set. Completing a spell's parts outside loading refills the selections of all clans.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class SpellData : ScriptableObject
{
    #region Sub Types
    /// <summary>
    /// One spell's definition (rank table and sprites) plus its progress; the private progress
    /// fields are not serialized by Unity and are persisted only through the JSON that Save and
    /// Load handle.
    /// </summary>
    [System.Serializable]
    public class Spell
    {
        #region Sub Types

        /// <summary>
        /// Per-rank data; the spell's Rank indexes this array directly.
        /// </summary>
        [System.Serializable]
        public class SpellRank
        {
            public GameObject Prefab;
            public int Price;
            public int UpgradeTime;
            public int ManaCost;
            public int Cooldown;
        }

        #endregion Sub Types

        #region Props

        public string SaveID;
        public Sprite GUIImage;
        public Sprite ButtonImageEnabled;
        public Sprite ButtonImageDisabled;
        public SpellRank[] SpellRanks;
        public int PartsRequired;
        int m_PartsFound;
        int m_Rank;
        bool m_IsSelectedForFlight;
        /// <summary>
        /// Optional listener called by each progress setter; null means no listener.
        /// </summary>
        public System.Action Changed;

        public int PartsFound
        {
            get { return m_PartsFound; }
            set
            {
                int previousPartsFound = m_PartsFound;
                // Only the upper bound is clamped: with PartsRequired 3, setting 5 stores 3.
                m_PartsFound = Mathf.Min(PartsRequired, value);
                // The selection is refilled only on the call that first completes the parts, and
                // only if the spell is not already selected, and not while the saved choice loads.
                if (previousPartsFound != m_PartsFound && m_PartsFound == PartsRequired && !IsSelectedForFlight && !Game.Spells.m_Loading)
                {
                    Game.Spells.UpdateSelectedSpells();
                }
                // Changed fires on every set, even when the stored value did not change.
                CallChanged();
            }
        }

        public int Rank
        {
            get { return m_Rank; }
            set
            {
                m_Rank = value;
                CallChanged();
            }
        }

        public bool IsLocked
        {
            // Locked until PartsFound equals PartsRequired exactly, so with PartsRequired 0 a
            // spell starts unlocked.
            get { return !(PartsFound == PartsRequired); }
        }

        public int Ranks
        {
            // Number of defined ranks, or 0 when the array is unassigned.
            get { return SpellRanks == null ? 0 : SpellRanks.Length; }
        }

        public bool IsSelectedForFlight
        {
            get { return m_IsSelectedForFlight; }
            set
            {
                m_IsSelectedForFlight = value;
                CallChanged();
            }
        }

        #endregion Props

        public GameObject GetCurrentSpellGO()
        {
            // Locked spells yield null before any rank lookup.
            if (IsLocked)
                return null;
            return GetCurrentSpell().Prefab;
        }

        public SpellRank GetCurrentSpell()
        {
            // Rank is a zero-based index: with 3 ranks defined, Rank 3 logs a warning and returns
            // null.
            if (SpellRanks.Length <= Rank)
            {
                Debug.LogWarning("No spells defined for rank " + Rank);
                return null;
            }
            return SpellRanks[Rank];
        }

        void CallChanged()
        {
            if (Changed == null)
                return;
            Changed();
        }
    }

    /// <summary>
    /// GUI colours and screen background for one clan, looked up through SpellBackgrounds.
    /// </summary>
    [System.Serializable]
    public class SpellBackground
    {
        public E_FireFlyClan Clan;
        public Color NormalColor;
        public Color SelectedColor;
        public Sprite ScreenBackground;
    }

    #endregion Sub Types

    #region Variables

    [Header("Spells:")]
    public int MaxSelectedSpells;
    public List<Spell> BlueClanSpells;
    public List<Spell> CyanClanSpells;
    public List<Spell> GreenClanSpells;
    public List<Spell> PurpleClanSpells;
    public List<Spell> RedClanSpells;
    public List<Spell> YellowClanSpells;

    [SerializeField, Header("Spell GUI colors:")]
    private List<SpellBackground> m_SpellBackgrounds;

    private Dictionary<E_FireFlyClan, SpellBackground> m_SpellBackgroundsDictionary;

    /// <summary>
    /// Not serialized with the asset; persisted by Save and Load under Save_ClanUnlocked_ keys
    /// instead.
    /// </summary>
    [System.NonSerialized] public bool BlueUnlocked;
    [System.NonSerialized] public bool CyanUnlocked;
    [System.NonSerialized] public bool GreenUnlocked;
    [System.NonSerialized] public bool PurpleUnlocked;
    [System.NonSerialized] public bool RedUnlocked;
    [System.NonSerialized] public bool YellowUnlocked;
    /// <summary>
    /// True only while Load(string) applies saved values; the Spell.PartsFound setter reads it to
    /// skip auto-selection.
    /// </summary>
    bool m_Loading;

    #endregion Variables

    #region Properties

    public Dictionary<E_FireFlyClan, SpellBackground> SpellBackgrounds
    {
        get
        {
            // Built once on first access, so later edits to m_SpellBackgrounds are not reflected,
            // and a repeated clan keeps its last entry.
            if (m_SpellBackgroundsDictionary == null)
            {
                m_SpellBackgroundsDictionary = new Dictionary<E_FireFlyClan, SpellBackground>();
                foreach (var bg in m_SpellBackgrounds)
                {
                    m_SpellBackgroundsDictionary[bg.Clan] = bg;
                }
            }
            return m_SpellBackgroundsDictionary;
        }
    }

    #endregion Properties

    #region Methodes

    public void SetClanUnlock(E_FireFlyClan clan, bool unlocked)
    {
        // Clan values outside the six cases are ignored.
        switch (clan)
        {
            case E_FireFlyClan.Blue:
                {
                    BlueUnlocked = unlocked;
                    break;
                }
            case E_FireFlyClan.Cyan:
                {
                    CyanUnlocked = unlocked;
                    break;
                }
            case E_FireFlyClan.Green:
                {
                    GreenUnlocked = unlocked;
                    break;
                }
            case E_FireFlyClan.Purple:
                {
                    PurpleUnlocked = unlocked;
                    break;
                }
            case E_FireFlyClan.Red:
                {
                    RedUnlocked = unlocked;
                    break;
                }
            case E_FireFlyClan.Yellow:
                {
                    YellowUnlocked = unlocked;
                    break;
                }
        }
    }

    public void UnlockClan(E_FireFlyClan clan)
    {
        SetClanUnlock(clan, true);
    }

    public bool IsClanUnlocked(E_FireFlyClan clan)
    {
        switch (clan)
        {
            case E_FireFlyClan.Blue:
                {
                    return BlueUnlocked;
                }
            case E_FireFlyClan.Cyan:
                {
                    return CyanUnlocked;
                }
            case E_FireFlyClan.Green:
                {
                    return GreenUnlocked;
                }
            case E_FireFlyClan.Purple:
                {
                    return PurpleUnlocked;
                }
            case E_FireFlyClan.Red:
                {
                    return RedUnlocked;
                }
            case E_FireFlyClan.Yellow:
                {
                    return YellowUnlocked;
                }
        }
        // Any clan without a case reads as locked.
        return false;
    }

    public List<Spell> GetSpells(E_FireFlyClan tribe)
    {
        switch (tribe)
        {
            case E_FireFlyClan.Blue:
                {
                    return BlueClanSpells;
                }
            case E_FireFlyClan.Cyan:
                {
                    return CyanClanSpells;
                }
            case E_FireFlyClan.Green:
                {
                    return GreenClanSpells;
                }
            case E_FireFlyClan.Purple:
                {
                    return PurpleClanSpells;
                }
            case E_FireFlyClan.Red:
                {
                    return RedClanSpells;
                }
            case E_FireFlyClan.Yellow:
                {
                    return YellowClanSpells;
                }
        }
        // Null for other clan values; Save and Load skip such clans.
        return null;
    }

    public GameObject GetSpell(E_FireFlyClan clan, int level)
    {
        return GetSpell(GetSpells(clan), level);
    }

    public Spell GetSpell(E_FireFlyClan clan, string SaveID)
    {
        return GetSpell(GetSpells(clan), SaveID);
    }

    public void Save()
    {
        JsonData json = new JsonData();
        // Iterates every enum value, so a clan without a list is skipped through the null check
        // below.
        foreach (E_FireFlyClan tribe in System.Enum.GetValues(typeof(E_FireFlyClan)))
        {
            List<Spell> spells = GetSpells(tribe);
            if (spells == null)
            {
                continue;
            }
            else if (spells.Count == 0)
                continue;
            string tribeName = tribe.ToString();
            JsonData tribeJson = new JsonData();
            bool tribeJsonAdded = false;
            for (int i = 0; i < spells.Count; i++)
            {
                if (spells[i] == null)
                    continue;
                if (string.IsNullOrEmpty(spells[i].SaveID))
                {
                    Debug.LogWarning("Cant save spell #" + i + " of the " + tribeName + "clan. No SaveID is set.", this);
                    continue;
                }
                else if (spells[i].PartsFound == 0 && spells[i].Rank == 0)
                    continue;
                tribeJsonAdded = true;
                // Example shape: {"Blue":{SaveID:{"PartsFound":2,"Rank":1,"Selected":true}}},
                // keyed by the enum name and then the spell's SaveID.
                tribeJson[spells[i].SaveID] = new JsonData();
                tribeJson[spells[i].SaveID]["PartsFound"] = spells[i].PartsFound;
                tribeJson[spells[i].SaveID]["Rank"] = spells[i].Rank;
                tribeJson[spells[i].SaveID]["Selected"] = spells[i].IsSelectedForFlight;
            }
            // A clan with nothing to save gets no key, which Load treats as missing.
            if (tribeJsonAdded)
                json[tribeName] = tribeJson;
        }
        // Unlock flags are stored apart from the spells JSON, one boolean key per clan.
        SecuredStorage.SetBool("Save_ClanUnlocked_" + E_FireFlyClan.Blue.ToString(), this.IsClanUnlocked(E_FireFlyClan.Blue));
        SecuredStorage.SetBool("Save_ClanUnlocked_" + E_FireFlyClan.Cyan.ToString(), this.IsClanUnlocked(E_FireFlyClan.Cyan));
        SecuredStorage.SetBool("Save_ClanUnlocked_" + E_FireFlyClan.Green.ToString(), this.IsClanUnlocked(E_FireFlyClan.Green));
        SecuredStorage.SetBool("Save_ClanUnlocked_" + E_FireFlyClan.Purple.ToString(), this.IsClanUnlocked(E_FireFlyClan.Purple));
        SecuredStorage.SetBool("Save_ClanUnlocked_" + E_FireFlyClan.Red.ToString(), this.IsClanUnlocked(E_FireFlyClan.Red));
        SecuredStorage.SetBool("Save_ClanUnlocked_" + E_FireFlyClan.Yellow.ToString(), this.IsClanUnlocked(E_FireFlyClan.Yellow));
        SecuredStorage.SetString("Save_Spells", json.ToJson());
    }

    public void Load()
    {
        this.SetClanUnlock(E_FireFlyClan.Blue, SecuredStorage.GetBool("Save_ClanUnlocked_" + E_FireFlyClan.Blue.ToString(), false));
        this.SetClanUnlock(E_FireFlyClan.Cyan, SecuredStorage.GetBool("Save_ClanUnlocked_" + E_FireFlyClan.Cyan.ToString(), false));
        this.SetClanUnlock(E_FireFlyClan.Green, SecuredStorage.GetBool("Save_ClanUnlocked_" + E_FireFlyClan.Green.ToString(), false));
        this.SetClanUnlock(E_FireFlyClan.Purple, SecuredStorage.GetBool("Save_ClanUnlocked_" + E_FireFlyClan.Purple.ToString(), false));
        this.SetClanUnlock(E_FireFlyClan.Red, SecuredStorage.GetBool("Save_ClanUnlocked_" + E_FireFlyClan.Red.ToString(), false));
        this.SetClanUnlock(E_FireFlyClan.Yellow, SecuredStorage.GetBool("Save_ClanUnlocked_" + E_FireFlyClan.Yellow.ToString(), false));

        string json = SecuredStorage.GetString("Save_Spells", string.Empty);
        if (!string.IsNullOrEmpty(json))
        {
            Load(json);
        }
        // Runs even when nothing was saved, so a fresh profile still gets its unlocked spells
        // selected up to the cap.
        UpdateSelectedSpells();
    }

    void Load(string json)
    {
        if (string.IsNullOrEmpty(json))
            return;
        JsonData data = JsonMapper.ToObject(json);
        // Set before values are applied so that completing parts during load does not trigger
        // UpdateSelectedSpells midway; the single selection pass happens in Load() afterwards.
        m_Loading = true;
        foreach (E_FireFlyClan tribe in System.Enum.GetValues(typeof(E_FireFlyClan)))
        {
            List<Spell> spells = GetSpells(tribe);
            if (spells == null)
            {
                continue;
            }
            else if (spells.Count == 0)
                continue;
            JsonData tribeJson;
            try
            {
                // LitJson's indexer throws KeyNotFoundException for an absent key, so a clan
                // missing from the save is skipped.
                tribeJson = data[tribe.ToString()];
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                continue;
            }
            for (int i = 0; i < spells.Count; i++)
            {
                if (spells[i] == null)
                    continue;
                // Spells without a SaveID cannot be matched to saved data and are skipped, as in
                // Save.
                if (string.IsNullOrEmpty(spells[i].SaveID))
                    continue;
                int partsFound, rank;
                bool selected = false;
                try
                {
                    partsFound = (int)tribeJson[spells[i].SaveID]["PartsFound"];
                    rank = (int)tribeJson[spells[i].SaveID]["Rank"];
                }
                catch (System.Collections.Generic.KeyNotFoundException)
                {
                    // A spell lacking either PartsFound or Rank in the save keeps its current
                    // progress.
                    continue;
                }
                // Selected is optional; when it is absent, the spell is loaded as unselected.
                if (tribeJson[spells[i].SaveID].Keys.Contains("Selected"))
                {
                    selected = (bool)tribeJson[spells[i].SaveID]["Selected"];
                }
                // PartsFound is applied first, and each of the three sets raises Changed.
                spells[i].PartsFound = partsFound;
                spells[i].Rank = rank;
                spells[i].IsSelectedForFlight = selected;
            }
        }
        m_Loading = false;
    }

    GameObject GetSpell(List<Spell> spells, int level)
    {
        // Returns null when Game.ClanHall.Rank is 0, the list is missing, the level is past the
        // end, or the spell is locked or at rank 0; for example, level 2 in a two-spell list gives
        // null.
        if (Game.ClanHall.Rank == 0)
            return null;
        if (spells == null)
            return null;
        if (spells.Count <= level)
            return null;
        Spell spell = spells[level];
        if (spell.IsLocked)
            return null;
        if (spell.Rank == 0)
            return null;
        return spells[level].GetCurrentSpellGO();
    }

    Spell GetSpell(List<Spell> spells, string SaveID)
    {
        if (spells == null)
            return null;

        // Searches from the end, so with a duplicated SaveID the later entry wins.
        for (int i = spells.Count - 1; i >= 0; i--)
        {
            if (spells[i].SaveID == SaveID)
            {
                return spells[i];
            }
        }
        return null;
    }

    internal void UpdateSelectedSpells()
    {
        // Each clan list is processed on its own, so MaxSelectedSpells applies per clan.
        UpdateSelectedSpells(BlueClanSpells);
        UpdateSelectedSpells(CyanClanSpells);
        UpdateSelectedSpells(GreenClanSpells);
        UpdateSelectedSpells(PurpleClanSpells);
        UpdateSelectedSpells(RedClanSpells);
        UpdateSelectedSpells(YellowClanSpells);
    }

    void UpdateSelectedSpells(List<Spell> spellList)
    {
        int selectedCount = 0;
        for (int i = 0; i < spellList.Count; i++)
        {
            if (spellList[i].IsSelectedForFlight)
                selectedCount++;
        }
        // Selections are only ever added here, never cleared.
        if (selectedCount == MaxSelectedSpells)
            return;
        // Example: with a cap of 2 and a list [locked A, selected B, C, D], the count starts at 1,
        // C is selected, the count reaches 2 and D is left unselected.
        for (int i = 0; i < spellList.Count; i++)
        {
            if (spellList[i].IsLocked)
                continue;
            if (spellList[i].IsSelectedForFlight)
                continue;
            if (selectedCount == MaxSelectedSpells)
                break;
            spellList[i].IsSelectedForFlight = true;
            selectedCount++;
        }
    }

    #endregion Methodes
}
