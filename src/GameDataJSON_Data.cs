/*
 * Holds the shared GameDataJSON and moves it between storage and the app. Load, Save and
 * DeleteLocalQuestions go through the playerPrefsLoadSave base, keyed by the type name.
 * LoadQuizFromFile reads a file from StreamingAssets, falling back to an encrypted ".enc" copy.
 * DataFromJson then renames the course's "minigame" property and deserialises into a fresh
 * instance. After a load, PostProcessQuizData builds the exhibitor and schedule lists, sizes the
 * saved status arrays, applies variant names and branding, and reconciles the noRoundOne flag with
 * the real count of round-one questions.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class GameDataJSON_Data : playerPrefsLoadSave
{
    // GameData is what you load/use from the app.
   public static GameDataJSON data = new GameDataJSON();

    /// <summary>
    /// When nothing is stored, data is reset to a fresh default and the method returns false.
    /// Passing postProcess as false skips PostProcessQuizData.
    /// </summary>
    static public bool Load(bool postProcess = true)
    {
        data = Load<GameDataJSON>(nameof(GameDataJSON));
        if (data != null)
        {
            if (postProcess)	
            {
                PostProcessQuizData();
            }
            return true;
        }
        data = new GameDataJSON();
        return false;
    }

    public static bool LoadQuizFromString(string quizJson)
    {
        // Overwrites only the existing data.quiz, with no post-processing, and always reports
        // success.
        GeneralData.FromJsonOverwrite_NJ(quizJson, data.quiz);
        return true;
    }
    public static string ReadJSONStringFromFile(string fullPath)
    {
        string jsonText;
        // Paths with a scheme are fetched through WWW, and the calling thread polls in 5 ms sleeps
        // until the request finishes or errors. Plain paths are read from disk. Both failure paths
        // log a warning and return null.
        if (fullPath.Contains("://"))
        {
            WWW www = new WWW(fullPath);
            while (!www.isDone && string.IsNullOrEmpty(www.error))
            {
                Thread.Sleep(5);
            }
            if (string.IsNullOrEmpty(www.error))
                jsonText = www.text;
            else
            {
                Debug.LogWarning("1 Error loading json data: " + www.error + "' from " + fullPath);
                return null;
            }
        }
        else
        {
            try
            {
                jsonText = File.ReadAllText(fullPath);
            }
            catch (Exception ex)
            {
                Debug.LogWarning("2 Error loading json data: " + ex.Message + "' from " + fullPath);
                return null;
            }
        }
        return jsonText;

    }

    public static bool LoadQuizFromFile()
    {
        string fullPath = Application.streamingAssetsPath + "/" + GeneralData.DemoVideoMnemonic + "/" + "GameDataJSON_from_ServerQuestionJSON.txt";


        string jsonText = null;
        if (File.Exists(fullPath))
        {
            jsonText = ReadJSONStringFromFile(fullPath);
        }
        // A missing or unreadable plain file falls back to the same path with ".enc" appended,
        // whose contents are decrypted.
        if (jsonText == null)
        {

            fullPath += ".enc";
            if (File.Exists(fullPath))
            {
                string encrypted = ReadJSONStringFromFile(fullPath);
                if (encrypted != null)
                    jsonText = CryptoString.Decrypt(encrypted);
            }
        }

        if (jsonText != null)
        {
            DataFromJson(jsonText);
            return true;
        }
        return false;

    }

    public static void DataFromJson(string jsonText)
    {
        // A new instance is used so that fields absent from the JSON keep their constructor
        // defaults rather than values from earlier data.
        data = new GameDataJSON();
        Debug.Log(jsonText);
        // The rename must happen before deserialising, otherwise the block would not land in the
        // dataWeek field.
        jsonText = MinigameConvert(jsonText);
        GeneralData.FromJsonOverwrite(jsonText, data);
        PostProcessQuizData();
    }
    static string MinigameRename(string jsonText, string rename)
    {
        JObject o = JObject.Parse(jsonText);
        if (o.Property("minigame") != null)
        {
            // The property keeps its value and only changes name, so {"minigame":{...}} becomes
            // {"dataWeek":{...}}. The text is re-serialised only when the rename happened.
            o.Property("minigame").Replace(new JProperty(rename, o.Property("minigame").Value));
            jsonText = o.ToString();
        }

        return jsonText;
    }
    public static string MinigameConvert(string jsonText)
    {
        // Only "legal_north" is handled; any other mnemonic logs an error and returns the text
        // unchanged.
        switch (GeneralData.CourseMnemonic)
        {
            case "legal_north":
                jsonText = MinigameRename(jsonText, "dataWeek");
                break;
            default:
                Debug.LogError("Unknown minigame: " + GeneralData.CourseMnemonic);
                break;
        }
        return jsonText;
    }

    public static void DataWeekly(GeneralData.GeneralData_SavedData savedData)
    {
        if (data != null && data.dataWeek != null && data.dataWeek.days != null)
        {
            // Courses are counted across all days into one flat total, for example 2 days with 3
            // and 4 courses give 7. A status array is replaced with a new empty one only when its
            // length differs, which drops any existing entries.
            int courses = 0;
            foreach (var day in data.dataWeek.days)
            {
                foreach (var course in day.course)
                {
                    courses++;
                }
            }
            if (courses != savedData.courseStatus.Length)
            {
                savedData.courseStatus = new string[courses];
            }
            // exhibitorStatus is sized to the exhibitor count in the same way.
            courses = data.dataWeek.exhibitors.Length;
            if (courses != savedData.exhibitorStatus.Length)
            {
                savedData.exhibitorStatus = new string[courses];
            }
        }
    }

    public static void MinigameSet()
    {
        switch (GeneralData.CourseMnemonic)
        {
            case "legal_north":
                break;
            default:
                Debug.LogError("Unknown minigame: " + GeneralData.CourseMnemonic);
                break;
        }
    }

    public static bool LoadMinigameFromString(string minigameJson)
    {
        return false;
    }
    public static void Save()
    {
        Save<GameDataJSON>(nameof(GameDataJSON), data);
    }
    public static void DeleteLocalQuestions()
    {
        DeleteKey(nameof(GameDataJSON));
        // Removes the stored copy and marks the in-memory data as not loaded; its other fields are
        // left as they are.
        data.version = -1;
    }
    public static string GetVariantName()
    {
        if (data != null)
        {
            Branding2 branding = data.GetBranding();
            if (branding != null)
            {
                // A variant name is returned only when one is set and translate.instance exists;
                // otherwise the result is empty.
                if (data.branding.course != null && data.branding.course.variant_name != null && data.branding.course.variant_name != string.Empty && translate.instance != null) // to stop and error when a minigame is being tested
                    return data.branding.course.variant_name;
            }
        }

        return string.Empty;
    }

    public static int GetNumberOfTopics()
    {
        return data.quiz.NumberOfTopics();
    }
    private static void CompareQuizes()
    {
    }
    public static void PostProcessQuizData()
    {
        // The whole post-processing step is skipped when there is no quiz.
        if (data.quiz != null)
        {
            GeneralData.Instance.exhibitorList.InitializeList();
            GeneralData.Instance.scheduleList.InitializeList();
            // The saved status arrays are sized once the sessions are known; the rows, just set from
            // them, write their statuses back so a new array keeps the data's.
            DataWeekly(GeneralData.savedData);
            GeneralData.Instance.scheduleList.scheduleItems.ForEach(item => item.SetStatus(item.dataWeekItem.status));

            CompareQuizes();
            GeneralData.Instance.SetVariantNames(GetVariantName());
            if (GeneralData.Instance.updateQuestions)
            {
                GeneralData.Instance.updateQuestions.GetBranding(data);
            }
            MinigameSet();
            // Counts questions, alternates included, in each topic's first round, so every topic
            // needs at least one round.
            if (data.quiz.topic != null && data.quiz.topic.Count > 0)
            {
                int count = 0;
                foreach (var topic in data.quiz.topic)
                {
                    count += topic.round[0].CountQuestionsIncludingAlts();
                }
                // With no round-one questions but noRoundOne false, an error is logged and the
                // flag is forced to true, creating extraSettings first if they are missing.
                if (count == 0) // no questions
                {
                    if (data.quiz.extraSettings == null || !data.quiz.extraSettings.noRoundOne)
                    {
                        Debug.LogError("There are no round one questions but 'noRoundOne' is FALSE");
                        if (data.quiz.extraSettings == null)
                            data.quiz.extraSettings = new QD_ExtraSettings(String.Empty, true, 28, NudgeData.maxQuestionsPerDay, NudgeData.dayTypesFriday);
                        data.quiz.extraSettings.noRoundOne = true;
                    }
                }
                else // we have questions outside of mind benders
                {
                    // With questions present but noRoundOne true, the mismatch is only logged and
                    // the flag is left unchanged.
                    if (data.quiz.extraSettings != null && data.quiz.extraSettings.noRoundOne)
                    {
                        Debug.LogError("There are round one questions but 'noRoundOne' is TRUE");
                    }
                }
            }
        }
    }
}
