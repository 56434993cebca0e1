using System;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

/// <summary>
/// Saves values to PlayerPrefs as JSON. Type names are written where the stored type differs from
/// the declared one, so a List of DataListObject subclasses loads back as those subclasses.
/// Delegates and scene objects cannot outlive the session and are left out. With base64 set the
/// JSON is stored base64 encoded (the "_bin" keys).
/// </summary>
public class playerPrefsLoadSave
{
    private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
    {
        TypeNameHandling = TypeNameHandling.Auto,
        ObjectCreationHandling = ObjectCreationHandling.Replace,
        ContractResolver = new SaveContractResolver()
    };

    private class SaveContractResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            if (typeof(Delegate).IsAssignableFrom(property.PropertyType) || typeof(UnityEngine.Object).IsAssignableFrom(property.PropertyType))
                property.Ignored = true;
            return property;
        }
    }

    public static void Save<T>(string key, T value, bool base64 = false)
    {
        string text = JsonConvert.SerializeObject(value, typeof(T), settings);
        if (base64)
            text = Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        PlayerPrefs.SetString(key, text);
    }

    /// <summary>
    /// Returns default (null) when the key is missing or its data cannot be read. A string is
    /// returned as stored. The last flag is accepted and not used.
    /// </summary>
    public static T Load<T>(string key, bool base64 = false, bool unused = false)
    {
        string text = PlayerPrefs.GetString(key, string.Empty);
        if (text == string.Empty)
            return default(T);
        try
        {
            if (base64)
                text = Encoding.UTF8.GetString(Convert.FromBase64String(text));
            if (typeof(T) == typeof(string))
                return (T)(object)text;
            return JsonConvert.DeserializeObject<T>(text, settings);
        }
        catch (Exception e)
        {
            Debug.LogError("playerPrefsLoadSave.Load " + key + " - " + e.Message);
            return default(T);
        }
    }

    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }
}
