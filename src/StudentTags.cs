/*
 * Keeps student tag data and a static demo flag. Assigning data lowercases each general tag and
 * sets the flag when any tag equals "demo". Before any data is assigned, a local value may set the
 * flag instead, and IsDemo reads whichever applied.
 */
using UnityEngine;

#pragma warning disable 0649

[System.Serializable]
public class StudentTagsData {
    public string[] nudges_subscriptions;
    public string[] general_tags;
}

public class StudentTags {
    static bool _isDemo;
    static StudentTagsData _data;
    
    public static StudentTagsData data {
        get {
            return _data;
        }
        set {
            _data = value;
            ProcessTags();
        }
    }

    static void ProcessTags() {
        // Reset first so reassigned data without a demo tag clears the flag.
        _isDemo = false;
        for (int i = 0; i < _data.general_tags.Length; i++) 
        {
            // Always lowercase the tags here to make checking easier
            _data.general_tags[i] = _data.general_tags[i].ToLower();
            
            if(_data.general_tags[i] == "demo") {
                _isDemo = true;
            }
        }
    }

    public static void SetDemoFromLocal(bool isDemo) {
        // After data arrives, local calls only log an error, so server tags decide the flag.
        if(_data == null) {
            _isDemo = isDemo;
        } else {
            Debug.LogError("Oops - SetDemoFromLocal when data has been sent from the server");
        }
    }

    public static bool IsDemo() {
        return _isDemo;
    }
}
