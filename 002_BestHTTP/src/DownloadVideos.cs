using UnityEngine;
using UnityEngine.Networking;


public class DownloadVideos : SimplePanel
{
    public static UpdateVideos instance;

    void Awake()
    {
        base.Awake();
    }

    private void OnEnable()
    {
        if (GeneralData.DontAccessInternet())
        {
        HandleCloseAnimations();
            return;
        }

        if (!TopicVideoManagerMP4.Instance.InitialiseDataFromQuizData())
        {
            HandleCloseAnimations();
            return;
        }

        HandleCloseAnimations();
    }

}
