using UnityEngine;

/// <summary>
/// PlayerPrefs readers for the keys written before the settings moved into localOnlySavedData.
/// A bool is stored as the int 1 or 0.
/// </summary>
public static class PlayerPrefsX
{
    public static string GetString(string key, string defaultValue)
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static bool GetBool(string key, bool defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
    }
}
