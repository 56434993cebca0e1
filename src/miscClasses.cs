/*
 * Loads JSON translation tables for the device language and rewrites UI label text with them. The
 * first translate instance to be enabled picks the language from the languages mapping, falling
 * back to English. It loads every general table whose asset name contains that language, then the
 * current course's table, and then walks its own hierarchy translating Text and TextMeshPro
 * labels. Lookups search general tables and course tables, the course ones filtered to the loaded
 * course's mnemonic. Labels written as ![key] are stripped and kept so ChangeString can replace
 * them later.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// header holds the course mnemonic for course tables and stays empty for general ones; data maps
/// keys to translated text.
/// </summary>
public class TranslationData
{
    public Dictionary<string, string> data = new Dictionary<string, string>();
    public string header = string.Empty;
};

public class translate : MonoBehaviour
{
    [Serializable]
    public class Language
    {
        public string language;
        public string useLanguage;
    };

    /// <summary>
    /// These hold the English keys until ProcessAllStrings replaces them with their translations.
    /// </summary>
    public static string errorOops = "Error Oops...";
    public static string errorPleaseMakeSure = "Error Please make sure...";

    public List<TextAsset> translations;
    public List<Language> languages;

    /// <summary>
    /// Set by the first instance to be enabled; later instances skip ProcessAllStrings on enable.
    /// </summary>
    public static translate instance = null;
    List<TranslationData> translationList = new List<TranslationData>();
    List<TranslationData> courseTranslationList = new List<TranslationData>();

    /// <summary>
    /// Once ProcessStrings has run, ProcessAllStrings returns at once, so language and tables load
    /// only once per instance.
    /// </summary>
    private bool processed = false;
    private string usingLanguage = string.Empty;

    /// <summary>
    /// Labels written as ![key], kept so ChangeString can swap their text.
    /// </summary>
    private List<Text> untranslated = new List<Text>();
    private List<TextMeshProUGUI> untranslated2 = new List<TextMeshProUGUI>();

    private StreamWriter writetext;

    /// <summary>
    /// Returns the first match across general tables in load order, or null when no table has the
    /// key.
    /// </summary>
    string _ConvertString(string lookupString)
    {
        string o;

        foreach (var d in translationList)
        {
            if (d.data.TryGetValue(lookupString, out o))
            {
                return o;
            }
        }
        return null;
    }

    /// <summary>
    /// Only tables whose header equals the current course's mnemonic are searched, so another
    /// course's table never answers.
    /// </summary>
    string _ConvertCourseString(string lookupString)
    {
        string o;

        foreach (var d in courseTranslationList)
        {
            if (d.header == GeneralData.Instance.courseDataLoader.courseData.CourseMnemonic)
                if (d.data.TryGetValue(lookupString, out o))
                {
                    return o;
                }
        }
        return null;
    }

    void OnEnable()
    {
        if (instance == null)
        {
            instance = this;
            ProcessAllStrings();
        }
    }

    public void ProcessAllStrings()
    {
        if (processed)
        {
            return;
        }


        // The enum name, for example "French", is compared with each entry's language field; the
        // first match wins.
        string lang = Application.systemLanguage.ToString();

        foreach (var l in languages)
        {
            if (lang == l.language)
            {
                usingLanguage = l.useLanguage;
                break;
            }
        }

        if (usingLanguage == string.Empty)
        {
            Debug.LogError("Could not find language " + lang);
            usingLanguage = "English";
        }

        // Matching uses containment, so every asset whose name includes the language loads, and
        // earlier ones win lookups.
        foreach (var t in translations)
        {
            if (t.name.Contains(usingLanguage))
            {
                LoadJSON(t);
            }
        }

        //load and translate a course
        LoadCourseTranslation(GeneralData.Instance.courseDataLoader, null);

        //do the main translation
        ProcessStrings(this.gameObject);

        // The course translations and labels are already loaded at this point, so both keys
        // resolve in this single pass. The keys are looked up, not the statics, which a
        // translate made after a scene reload finds already translated.
        errorOops = ConvertString("Error Oops...");
        errorPleaseMakeSure = ConvertString("Error Please make sure...");
    }

    /// <summary>
    /// Searches general tables, then course tables; translatedString is null when it returns false.
    /// </summary>
    bool LookupTranslation(string originalString, ref string translatedString)
    {
        translatedString = _ConvertString(originalString);

        if (translatedString == null)
        {
            translatedString = _ConvertCourseString(originalString);
            if (translatedString == null)
            {
                return false;
            }
        }

        return true;
    }
    bool TranslateTextEntry(ref string textItemString, GameObject item , string itemName)
    {

        // "[Start]" is looked up as "Start"; on a miss the caller's string is left unchanged.
        string translateKey = textItemString.TrimEnd(']').TrimStart('[');
        string translatedString = "missing";

        bool found = LookupTranslation(translateKey, ref translatedString);

        if (found)
        {
            textItemString = translatedString;
            return found;
        }

        return found;
    }

    public void ProcessStrings(GameObject go)
    {
        //find all gameobjects with a text component and if has the form '[string]' then look up the translation
        Text[] uiTexts = go.GetComponentsInChildren<Text>(true);

        foreach (Text t in uiTexts)
        {
            var text = t.text;
            text.Trim();
            // A label like "[Play]" is replaced by the translation of "Play"; on a miss it keeps
            // its brackets.
            if (text.StartsWith("["))
            {
                text = text.TrimEnd(']').TrimStart('[');
                string labelText = t.text;
              
                TranslateTextEntry(ref labelText, t.gameObject, t.name);
                            t.text = labelText;

            }
            else if (text.StartsWith("!["))
            {
                // "![" doesn't start with "[", so these labels land here; "![_hazard]" is shown as
                // "_hazard" and kept for ChangeString.
                untranslated.Add(t);
                t.text = text.TrimEnd(']').TrimStart('!').TrimStart('[');
            }
            else if(text != string.Empty)
            {
                // Plain text is also tried as a key and replaced only when a translation exists.
                string labelText = t.text;
                if (TranslateTextEntry(ref labelText, t.gameObject, t.name))
                {
                    t.text = labelText;
                }
            }
        }
        // find all textMeshPro components
        TextMeshProUGUI[] uiTexts2 = go.GetComponentsInChildren<TextMeshProUGUI>(true);
        // TextMeshPro labels follow the same three cases as the Text labels above.
        foreach (TextMeshProUGUI t in uiTexts2)
        {
            if (t.text == null)
                continue;

            string text = t.text;
            if (text.StartsWith("["))
            {
                text.Trim();

                text = text.TrimEnd(']').TrimStart('[');
                string labelText = t.text;
                TranslateTextEntry(ref labelText, t.gameObject, t.name);
                t.text = labelText;
            }
            else if (text.StartsWith("!["))
            {
                untranslated2.Add(t);
                t.text = text.TrimEnd(']').TrimStart('!').TrimStart('[');
            }
            else if (text != string.Empty)
            {
                string labelText = t.text;
                if (TranslateTextEntry(ref labelText, t.gameObject, t.name))
                {
                    t.text = labelText;
                }
            }
        }

        processed = true;
    }

    /// <summary>
    /// Returns false without logging when the nearest Minigame or MinigameIntro above the item sits
    /// on an EditorOnly-tagged object; otherwise it logs with the item as context.
    /// </summary>
    bool Report(GameObject item, string error, string name, string text)
    {
        var mg = item.GetComponentsInParent<Minigame>(true);

        if (mg.Length > 0 && mg[0].gameObject.tag == "EditorOnly")
        {
            return false;
        }

        var mgi = item.GetComponentsInParent<MinigameIntro>(true);
        if (mgi.Length > 0 && mgi[0].gameObject.tag == "EditorOnly")
        {
            return false;
        }
        Debug.Log(error + " " + text, item);

        return true;

    }

    /// <summary>
    /// Keys starting with "!" give an empty string; otherwise every bracket is removed, so "[Quit]"
    /// becomes "Quit".
    /// </summary>
    public string ConvertStringWithBraces(string lookupString)
    {
        if (lookupString.StartsWith("!"))
        {
            return string.Empty;
        }

        lookupString = lookupString.Replace("[", string.Empty);
        lookupString = lookupString.Replace("]", string.Empty);

        return ConvertString(lookupString);
    }

    /// <summary>
    /// Tries general tables first, warns and tries course tables, and returns
    /// "&lt;LanguageError&gt;" when both miss.
    /// </summary>
    public string ConvertString(string lookupString)
    {
        string translatedString = _ConvertString(lookupString);

        if (translatedString == null)
        {
            Debug.LogWarning("Translation not in translationList '" + lookupString + "'");

            translatedString = _ConvertCourseString(lookupString);

            if (translatedString == null)
            {
                Debug.LogError("Missing Translation '" + lookupString + "'");
                translatedString = "<LanguageError>";
            }
        }

        return translatedString;
    }

    /// <summary>
    /// Same as ConvertString with the order reversed: course tables first, then general tables.
    /// </summary>
    public string ConvertCourseString(string lookupString)
    {
        string translatedString = _ConvertCourseString(lookupString);

        if (translatedString == null)
        {
            Debug.LogWarning("Translation not in courseTranslationList '" + lookupString + "'");

            translatedString = _ConvertString(lookupString);

            if (translatedString == null)
            {
                Debug.LogError("Missing Translation '" + lookupString + "'");
                translatedString = "<LanguageError>";
            }
        }

        return translatedString;
    }
    /// <summary>
    /// Compares against the stripped key left by ProcessStrings, so lookupString is the bare key;
    /// once replaced, a label no longer matches that key.
    /// </summary>
    public void ChangeString(string lookupString, string replacement)
    {
        //look for strings to replace e.g. _hazard name etc
        foreach (var label in untranslated)
            if (label.text == lookupString)
            {
                label.text = replacement;
            }

        foreach (var label in untranslated2)
            if (label.text == lookupString)
            {
                label.text = replacement;
            }
    }

    /// <summary>
    /// Clears old course tables so only one course is held, loads only the first matching asset,
    /// then retranslates the given objects; with gos null it only loads.
    /// </summary>
    public void LoadCourseTranslation(CourseDataLoader courseDataLoader, GameObject[] gos=null)
    {
        //clear course translations
        courseTranslationList.Clear();

        //load and translate a course
        foreach (var tf in courseDataLoader.courseData.translations)
        {
            if (tf.name.Contains(usingLanguage))
            {
                LoadJSON(tf, courseDataLoader.courseData.CourseMnemonic);

                //ProcessStrings
                if(gos != null)
                    foreach (var go in gos)
                    {
                        if(go != null)
                            ProcessStrings(go);
                    }

                break;
            }
        }
    }

    /// <summary>
    /// An empty asset returns null and adds nothing; a parse exception is logged and returns a
    /// fresh empty table that isn't added to either list.
    /// </summary>
    TranslationData LoadJSON(TextAsset textFile, string course = "")
    {
        string json = textFile.ToString();
        if (string.IsNullOrEmpty(json))
            return null;

        // FormKD splits compatibility characters, such as the ligature "ﬁ" into "fi", before FormC
        // recomposes accents.
        json = json.Normalize(NormalizationForm.FormKD);
        json = json.Normalize(NormalizationForm.FormC);

        TranslationData jsonObject = new TranslationData();

        try
        {
            jsonObject = JsonConvert.DeserializeObject<TranslationData>(json);
            
            if (course != string.Empty)
            {
                courseTranslationList.Add(jsonObject);
                // The header is set after the add, but the list holds this same object, so lookups
                // still see it.
                jsonObject.header = course;
            }
            else
            {
                translationList.Add(jsonObject);
            }

            return jsonObject;
        }
        catch (Exception e)
        {
            Debug.LogError("Exception :" + e.Message);
            return jsonObject;
        }
    }

}
