/*
 * Fills a debug dialogue's text fields from GeneralData each time it is enabled. The fields cover
 * user details, licence code and dates, the course JSON file names, the last send and get server
 * codes with their messages, and the game data version and date. The exit button hides it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class debugInfo1 : MonoBehaviour
{
    public Text Name;
    public Text Email;
    public Text PublicID;
    public Text LicenseCode;
    public Text CompletionDate;
    public Text LastSendResponseCode;
    public Text LastGetResponseCode;
    public Text LicenseExpiryDate;
    public Text QuestionsJSONFile;
    public Text MinigameJSONFile;
    public Text DataVersionAndDate;

    private void Start()
    {           
    }

    private void Update()
    {
    }

    /// <summary>
    /// None of the Text fields, nor GeneralData's registration or course data, are null-checked
    /// here; only GameDataJSON_Data.data is. All of them must therefore be present before enabling.
    /// </summary>
    private void OnEnable()
    {
        Name.text = GeneralData.UserName;
        Email.text = GeneralData.UserEmailAddress;
        PublicID.text = GeneralData.Public_id;
        LicenseCode.text = GeneralData.serverRegistrationData.licence_code;
        CompletionDate.text = GeneralData.serverRegistrationData.completionDate.ToString();
        LicenseExpiryDate.text = GeneralData.serverRegistrationData.licenseExpiryDate.ToString();
        QuestionsJSONFile.text = GeneralData.Instance.courseDataLoader.courseData.json.name;
        MinigameJSONFile.text = GeneralData.Instance.courseDataLoader.courseData.minigameJson.name;

        // Writes the code, a colon, then the message, as in "404 : Not Found".
        LastSendResponseCode.text = string.Format("{0} : {1}", GeneralData.SendToServer_ErrorCode, GeneralData.SendToServer_ErrorMessage);
        LastGetResponseCode.text = string.Format("{0} : {1}", GeneralData.GetServerData_ErrorCode, GeneralData.GetServerData_ErrorMessage);
        if (GameDataJSON_Data.data != null)
            DataVersionAndDate.text = "V : " + GameDataJSON_Data.data.version + " Date : " + GameDataJSON_Data.data.date;
        else
            DataVersionAndDate.text = "Error";
    }

    public void OnClickExit()
    {
        gameObject.SetActive(false);
    }

}
