using UnityEngine;
using UnityEngine.UI;

// This manages all of the Nudging to the server. These will likely move to use a protocol buffer implementation in the future.
public class NudgeServer : MonoBehaviour
{
    // The 'base' part is now in the GameData
    /// POST - nudges/getQuestionsToday
    // {
    //    quiz_course_id - the course_id  -  the GUID representing the quiz and course
    //    communication_group_guid - the slider and access level guid
    //    school_guid/tenant_guid - whichever being used
    // }
    public static string NudgeGetTodaysQuestions_URL    { get { return "/nudges/getQuestionsToday"; } }
        /// POST - nudges/getnextPlayDate
    public static string NudgeGetNextPlayData_URL       { get { return "/nudges/getNextPlayDate"; } }

    public static void GetTodaysQuestions(int today)
    {
        NudgeData.GetTodaysQuestions(today);
        GotTodaysQuestions();
    }

    private static void GotTodaysQuestions()
    {
    }

    /// <summary>
    /// Next play date is likewise computed locally, then the completion hook is fired.
    /// </summary>
    public static void GetNextPlayDate()
    {
        NudgeData.GetNextPlayDate();
        GotNextPlayDate();
    }

    private static void GotNextPlayDate()
    {
    }
}
