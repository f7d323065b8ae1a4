using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Reprezentuje dane powiązane z dropem
/// </summary>
[Serializable]
public class DropData
{
    #region SerializedFields

        /// <summary>
        /// Chance is read as a percentage from 0 to 100.
        /// </summary>
        [Range(0, 100)]
        public float Chance;                                                 //szansa na wylosowanie

        public List<Drop> LootItems;         //tablica dla poszczególnych prefabów

    #endregion


}
