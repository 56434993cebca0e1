/// <summary>
/// Serializable classes for the week block of the game data: days with their courses and speakers,
/// exhibitors, info entries and a survey. GameDataJSON_Data reads the number of courses and
/// exhibitors to size the saved status arrays.
/// </summary>
[System.Serializable]
public class DataWeek
{
    public string questionCutoff;
    public DataWeekInfo[] info;
    public Survey.SurveyData.SurveyDataData survey;
    public DataWeekDay[] days;
    /// <summary>
    /// The length of this array sets the length of the saved exhibitorStatus array.
    /// </summary>
    public Exhibitor[] exhibitors;
}

[System.Serializable]
public class Exhibitor
{
    public string logoURL;
    public string info;
    public string representative;
    public string representativeURL;
    public string location;
    public string codewordText;
    public string codeword;
    public string sponsor;
    public string company;
    public string companyURL;
    public string status;
}

[System.Serializable]
public class DataWeekDay
{
    public string day;
    /// <summary>
    /// Courses from all days, taken in day order, together give the length of the saved
    /// courseStatus array.
    /// </summary>
    public DataWeekCourse[] course;
}
[System.Serializable]
public class DataWeekSpeaker
{
    public string imageURL;
    public string name;
    public string company;
    public string companyURL;
    public string infoText;
}

[System.Serializable]
public class DataWeekInfo
{
    public int color;
    public string pdf;
}

[System.Serializable]
public class DataWeekCourse
{
    public string name;
    public string topic;
    public string codeword;
    public DataWeekSpeaker[] speakers;
    public string infoText;
    public string infoLink;
    public string status;
    public string time;
    public string location;
    public bool canSubmitQuestions;
}
