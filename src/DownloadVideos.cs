using UnityEngine;
using UnityEngine.Networking;


public class DownloadVideos : SimplePanel
{
    public static DownloadVideos instance;

    public bool dontWantWIFI;

    void Awake()
    {
        base.Awake();
        instance = this;
    }

    /// <summary>
    /// Answer to the no-WiFi dialogue: "Continue Without Wifi" (false) lets the downloads go on over
    /// mobile data; retry leaves it to wait for WiFi.
    /// </summary>
    public void RetryWIFI(bool retry)
    {
        if (!retry)
        {
            dontWantWIFI = true;
        }
    }

    private void OnEnable()
    {
        if (GeneralData.DontAccessInternet())
        {
        HandleCloseAnimations();
            return;
        }

        TopicVideoManagerMP4.Instance.LoadVideoData();
        if (!TopicVideoManagerMP4.Instance.InitialiseDataFromQuizData())
        {
            HandleCloseAnimations();
            return;
        }

        GetComponent<UpdateVideoFiles_panel>().StartDownload((bAllOk, bNoNetwork) => HandleCloseAnimations());
    }

}
