/*
 * Writes game data objects to text files for inspection. Every public method is marked Conditional
 * on LOG_TO_FILE, so calls to it are compiled out unless that symbol is defined where they are
 * made. Each builds one string with AddAllFieldsValues or AddField and writes it through
 * SaveToFile, one file per call.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class LogToFile
{
    #region Methods


    [Conditional("LOG_TO_FILE")]
    public static void LogAgentStats(string fileName, Agent agent)
    {
        StringBuilder stringBuilder = new StringBuilder();
        // The agent's inner data and weapon settings each get their own section in the same file.
        AddAllFieldsValues(stringBuilder, agent.m_InnerData);
        AddAllFieldsValues(stringBuilder, agent.m_WeaponSettings);
        SaveToFile(fileName, stringBuilder.ToString());
    }


    [Conditional("LOG_TO_FILE")]
    public static void LogWeaponStats(string fileName, WeaponBase weapon)
    {
        StringBuilder stringBuilder = new StringBuilder();
        AddAllFieldsValues(stringBuilder, weapon.m_WeaponData);
        SaveToFile(fileName, stringBuilder.ToString());
    }


    [Conditional("LOG_TO_FILE")]
    public static void LogBonusValues(string fileName, BonusValues value)
    {
        StringBuilder stringBuilder = new StringBuilder();
        AddAllFieldsValues(stringBuilder, value.BaseVals);
        AddAllFieldsValues(stringBuilder, value.Damage);
        AddAllFieldsValues(stringBuilder, value.DamagePercent);
        AddAllFieldsValues(stringBuilder, value.SpellDamage);
        AddAllFieldsValues(stringBuilder, value.SpellDamagePercent);
        AddAllFieldsValues(stringBuilder, value.SpellRegen);
        SaveToFile(fileName, stringBuilder.ToString());
    }


    [Conditional("LOG_TO_FILE")]
    public static void LogTribeSpellPower(string fileName, List<float> tribesSpellPower)
    {
        StringBuilder stringBuilder = new StringBuilder();

        // Index i names the clan by enum position: [1.5, 2] gives "Green: 1.5|" and "Blue: 2|";
        // indices past the six clans print as plain numbers.
        for (int i = 0, size = tribesSpellPower.Count; i < size; ++i)
        {
            AddField(stringBuilder, ((E_FireFlyClan)i).ToString(), tribesSpellPower[i].ToString());
        }
        
        SaveToFile(fileName, stringBuilder.ToString());
    }


    /// <summary>
    /// Writes into a Logs folder under Application.dataPath, replacing any file with that name; if
    /// the folder still does not exist, it logs an error and writes nothing.
    /// </summary>
    private static void SaveToFile(string fileName, string txt)
    {
        string path = Application.dataPath + "/Logs/";

        if (!Directory.Exists(path))
            Directory.CreateDirectory(path);

        if (!Directory.Exists(path))
        {
            UnityEngine.Debug.LogError("Could not create directory at path " + path + ".\nLog will not be created.");
            return;
        }

        path = path + fileName + ".txt";

        File.WriteAllText(path, txt);
    }


    private static void AddAllFieldsValues(StringBuilder stringBuilder, object objectToInspect)
    {
        stringBuilder.AppendLine();
        stringBuilder.Append("---");
        // Section header reads "---" plus the object's ToString plus "---".
        stringBuilder.Append(objectToInspect.ToString());
        stringBuilder.Append("---");
        // Reflection over the type's public fields; a null field value prints as an empty string.
        foreach (FieldInfo field in objectToInspect.GetType().GetFields())
        {
            AddField(stringBuilder, field.Name, (field.GetValue(objectToInspect) ?? string.Empty).ToString());
        }
    }


    private static void AddField(StringBuilder stringBuilder, string name, string value)
    {
        // Each entry goes on a new line as "name: value|".
        stringBuilder.AppendLine();
        stringBuilder.Append(name);
        stringBuilder.Append(": ");
        stringBuilder.Append(value);
        stringBuilder.Append("|");
    }


    #endregion
}
