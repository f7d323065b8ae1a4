/*
 * Typed wrapper over Soomla's KeyValueStorage that stores every value as a string. Setters convert
 * with System.Convert.ToString, and getters convert the stored text back, using the default only
 * when the key reads as null or empty.
 */
using UnityEngine;
using Soomla;

/// <summary>
/// Simplified with SOOMLA KeyValueStorage
/// https://github.com/soomla/unity-android-store-aio/wiki/Using-Other-Stores
/// </summary>
public static class SecuredStorage {

	public static string GetString(string key, string defaultValue = "") 
	{
        string value = KeyValueStorage.GetValue(key);
        // An explicitly stored empty string therefore reads the same as a missing key.
        if (string.IsNullOrEmpty(value))
            value = defaultValue;        
        return value;    
	}
	public static void SetString(string key, string value)
	{
        KeyValueStorage.SetValue(key, value);
	}

	public static int GetInt(string key, int defaultValue = 0) 
	{
        // The default is turned into text and parsed back, so missing keys and stored values take
        // one path; text that is not an integer makes Convert.ToInt32 throw FormatException.
        return System.Convert.ToInt32(GetString(key, System.Convert.ToString(defaultValue)));
	}
	public static void SetInt(string key, int value)
	{
        KeyValueStorage.SetValue(key, System.Convert.ToString(value));
	}

	public static float GetFloat(string key, float defaultValue = 0f) 
	{
        return (float)System.Convert.ToDouble(GetString(key, System.Convert.ToString(defaultValue)));
	}
	public static void SetFloat(string key, float value)
	{
        KeyValueStorage.SetValue(key, System.Convert.ToString(value));
	}

    public static bool GetBool(string key, bool defaultValue = false)
    {
        return System.Convert.ToBoolean(GetString(key, System.Convert.ToString(defaultValue)));
    }
    public static void SetBool(string key, bool value)
    {
        KeyValueStorage.SetValue(key, System.Convert.ToString(value));
    }

    public static void DeleteValue(string key)
    {
        KeyValueStorage.DeleteKeyValue(key);
    }
}
