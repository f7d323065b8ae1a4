/*
 * Serializable settings with MaxSpellLevel, an integer list FireFliesToActivateLevel, and clan
 * entries that each pair a clan with spell prefabs; new entries start with an empty Spells list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SpellConfig
{
    [Serializable]
    public class ClanSpellsDefinition
    {
        #region Props
        public E_FireFlyClan Tribe;
        public List<GameObject> Spells;
        #endregion

        public ClanSpellsDefinition()
        {
            Spells = new List<GameObject>();
        }
    }

    public int MaxSpellLevel;
    public List<int> FireFliesToActivateLevel;
    public List<ClanSpellsDefinition> ClanSpells;
}
