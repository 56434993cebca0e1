/*
 * Shows video download progress on a fill image and reports how the download ended through the
 * callback handed to StartDownload. StartDownload prepares the manager's data from quiz data,
 * starts the downloads and stores the callback. Update then polls the manager every frame for
 * server reachability, progress, completion and errors.
 */
using UnityEngine;
using UnityEngine.UI;


//used in startupscene
public class UpdateVideoFiles_panel : MonoBehaviour
{
    public Image progressBar;

    /// <summary>
    /// bNoNetwork is true when the servers can't be reached; bAllOk then only says whether any
    /// files were still left to download.
    /// </summary>
    public delegate void completedCallback(bool bAllOk, bool bNoNetwork = false);
    completedCallback callback;

    void OnEnable()
    {
        progressBar.fillAmount = 0;
    }

    public void StartDownload(completedCallback callback)
    {
        TopicVideoManagerMP4.Instance.InitialiseDataFromQuizData();
        TopicVideoManagerMP4.Instance.DownloadVideos();
        this.callback = callback;
    }

	// Update is called once per frame
	void Update ()
    {
        // With servers unreachable and neither sales flag set, the result comes from the count of
        // files left, and the frame returns before progress is read.
        if (PingAPI.CannotReachE3Servers())
        {
            if (GeneralData.SalesVersion_Login == false)
            {
                if (GeneralData.SalesVersion == false)
                {
                    if (TopicVideoManagerMP4.Instance.CalculateFilesToDownload() != 0)
                    {
                        callback(false, true);
                    }
                    else 
                    {
                        callback(true, true);
                    }

                    return;
                }
            }
        }

        //update
        float downloadProgress = TopicVideoManagerMP4.Instance.GetDownloadProgress();
        progressBar.fillAmount = downloadProgress;

		//download complete
        if (TopicVideoManagerMP4.Instance.AreAllDownloaded())
        {
            // Video data is saved before the callback on both the completion path and the error
            // path.
            TopicVideoManagerMP4.Instance.SaveVideoData();
            callback(true);
        }

        if (TopicVideoManagerMP4.Instance.DownloadError_DownloadingVideos() == true)
        {
            Debug.LogError("UpdateVideoFiles_panel exiting with error");
            TopicVideoManagerMP4.Instance.SaveVideoData();

            callback(false);
        }
    }


}
