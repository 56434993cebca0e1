/*
 * Keeps one download record per quiz topic, compares each record with the media list from the quiz
 * data, deletes local files that no longer match and downloads video parts and subtitles.
 * InitialiseDataFromQuizData reconciles the saved records with the server media and picks local
 * file names. DownloadVideos then starts DownloadVideosAsync, which walks the topics in order,
 * starts DownloadVideoAsync for each one and polls the per-topic state fields that the BestHTTP
 * callbacks VideoPartDownloaded and VideoSubtitlesDownloaded set. After each pass it checks states
 * and MD5 hashes and repeats the pass until the checks succeed. Records persist through player
 * prefs, and the first instance stays alive across scene loads as Instance.
 */
using System;
using System.ComponentModel;

using System.IO;
using System.Collections;

using System.Net;
using System.Net.Security;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security;
using System.Security.Cryptography.X509Certificates;

using UnityEngine;

using BestHTTP;


/// <summary>
/// A scene-persistent singleton; the state of all downloads lives in topicAnimationsData, which the
/// coroutines and the request callbacks read and write.
/// </summary>
public class TopicVideoManagerMP4 : MonoBehaviour
{
    /// <summary>
    /// Advanced before use by DEBUG_GetNextTopic, so the first call returns topic 1, or topic 0
    /// when there is only one topic.
    /// </summary>
    int DEBUG_videoTopicIndex;

    /// <summary>
    /// Set by the first Awake; VideoDownload's progress handler reaches the totals through it.
    /// </summary>
    public static TopicVideoManagerMP4 Instance { get; private set; }

    /// <summary>
    /// Hidden in Awake only by the instance that becomes Instance, because a duplicate returns
    /// before this point.
    /// </summary>
    public GameObject imageToDisable;
    public GameObject imageToEnable;

    /// <summary>
    /// Incremented once for each timeout, error, or finished stream handled by VideoPartDownloaded.
    /// </summary>
    int videoCallbackCount = 0;

    /// <summary>
    /// Guards DownloadVideos so only one DownloadVideosAsync runs at a time; it is cleared only
    /// when that coroutine leaves its pass loop, and AreVideosDownloading and AreAllDownloaded read
    /// it.
    /// </summary>
    bool coroutineRunning;
    /// <summary>
    /// Handle kept so OnDisable can stop the top-level download coroutine.
    /// </summary>
    Coroutine downloadCoroutine;

    /// <summary>
    /// Bytes counted as done and total bytes; both are zeroed and summed again by each call to
    /// CalcDownloadedAmounts.
    /// </summary>
    public long downloadedAmount;
    public long downloadLength;

    /// <summary>
    /// The member order fixes the numbers, and Downloaded is 0, so a zeroed field reads as
    /// Downloaded; reordering would change what any stored number means.
    /// </summary>
    public enum DownloadState
    {
        Downloaded = 0,
        Downloading,
        Error,
        FileNotFound,
        TryAgain,
        Uninitialised,
    }

    /// <summary>
    /// One record per quiz topic, at the same index as that topic in the quiz data once
    /// InitialiseDataFromQuizData has run.
    /// </summary>
    [Serializable]
    public class TopicAnimation
    {
        [NonSerialized]
        public long downloadedBytes = 0;                               // Progress counter in Bytes

        [NonSerialized]
        public long downloadedLength = 0;                              // Total Length in Bytes

        /// <summary>
        /// The server media list adopted at the end of InitialiseDataFromQuizData; the path helpers
        /// and download code use entry 0 for per-topic values.
        /// </summary>
        public QD_MediaAsset[] localMedia = new QD_MediaAsset[] { };

        /// <summary>
        /// One bare file name per media part, taken from the last segment of the URL and resolved
        /// against GeneralData.GetFullPath.
        /// </summary>
        public string[] localFilenames = new string[] { };
        public string[] localFilenamesSubtitles = new string[] { };

        [NonSerialized]
        public float[] progress = new float[] { };

        /// <summary>
        /// Topic-wide states shared by all parts; the coroutines poll them, and the callbacks and
        /// checks set them.
        /// </summary>
        public DownloadState videoDownloadState = DownloadState.Uninitialised;
        public DownloadState subtitleDownloadState = DownloadState.Uninitialised;

        /// <summary>
        /// The index is ignored and entry 0 is used; it returns null when there is no media or the
        /// HQ URL is empty. Example: an HQ URL ending in "clip_hq.mp4" gives DemoVideoMnemonic, a
        /// separator and "clip_hq.mp4".
        /// </summary>
        public string GetDemoLocalHigh(int index)
        {
            if (localMedia.Length > 0)
            {
                if (localMedia[0].video_download_HQ_url == null || localMedia[0].video_download_HQ_url == string.Empty)
                {
                    return null;
                }
                char directory_sep = Path.DirectorySeparatorChar;
                string fileName = Path.GetFileName(localMedia[0].video_download_HQ_url);
                fileName = GeneralData.DemoVideoMnemonic + directory_sep + fileName;
                return fileName;
            }
            return null;
        }

        /// <summary>
        /// Needs at least one media entry, because entry 0 is read with no length check; the index
        /// is ignored.
        /// </summary>
        public string GetDemoLocalLow(int index)
        {
            char directory_sep = Path.DirectorySeparatorChar;
            string fileName_low = Path.GetFileName(localMedia[0].video_download_url);
            fileName_low = GeneralData.DemoVideoMnemonic + directory_sep + fileName_low;
            return fileName_low;
        }

        /// <summary>
        /// Built like GetDemoLocalLow, but from the streaming video_url of entry 0.
        /// </summary>
        public string GetDemoLocalPath(int index)
        {
            char directory_sep = Path.DirectorySeparatorChar;
            string fileName = Path.GetFileName(localMedia[0].video_url);
            fileName = GeneralData.DemoVideoMnemonic + directory_sep + fileName;
            return fileName;
        }

        public string LocalFullPath(int index)
        {
            return GetFullPathFromFilename(localFilenames[index]);
        }

        public string LocalFullPathSubtitles(int index)
        {
            return GetFullPathFromFilename(localFilenamesSubtitles[index]);
        }


        /// <summary>
        /// Resolves under Application.streamingAssetsPath rather than the download folder, and
        /// reads the subtitle name at the given index.
        /// </summary>
        public string GetDemoLocalFullPathSubtitles(int index)
        {
            char directory_sep = Path.DirectorySeparatorChar;
            string fileName = Path.GetFileName(localFilenamesSubtitles[index]);
            fileName = "" + Application.streamingAssetsPath + directory_sep + GeneralData.DemoVideoMnemonic + directory_sep + fileName;
            return fileName;
        }

        /// <summary>
        /// Joins with "/" rather than Path.DirectorySeparatorChar. Example: a download folder of
        /// "D" and "a.mp4" give "D/a.mp4".
        /// </summary>
        public static string GetFullPathFromFilename(string filename)
        {
            return GeneralData.GetFullPath() + "/" + filename;
        }

        /// <summary>
        /// Looks only at the video_download_url of entry 0; a topic whose first entry has an empty
        /// download URL counts as having no video.
        /// </summary>
        public bool HasLocalVideo()
        {
            return (localMedia != null && localMedia.Length > 0 && localMedia[0].video_download_url != null && localMedia[0].video_download_url != string.Empty);
        }

        /// <summary>
        /// Error, TryAgain, Downloading and Uninitialised all count as needing a download; only
        /// Downloaded and FileNotFound do not.
        /// </summary>
        public bool NeedToDownloadVideo()
        {
            if (HasLocalVideo() == false)
            {
                return false;
            }
            return (videoDownloadState != DownloadState.Downloaded && videoDownloadState != DownloadState.FileNotFound);
        }

        public bool HasLocalSubtitles()
        {
            return (localMedia != null && localMedia.Length > 0 && localMedia[0].subtitles_url != null && localMedia[0].subtitles_url != string.Empty);
        }

        /// <summary>
        /// Has a side effect: a topic without subtitles is marked Downloaded here, so merely asking
        /// settles its subtitle state.
        /// </summary>
        public bool NeedToDownloadSubtitles()
        {
            if (HasLocalSubtitles() == false)
            {
                subtitleDownloadState = DownloadState.Downloaded;
            }
            return (subtitleDownloadState != DownloadState.Downloaded && subtitleDownloadState != DownloadState.FileNotFound);
        }

        /// <summary>
        /// Because || short-circuits, NeedToDownloadSubtitles and its side effect are skipped
        /// whenever the video still needs downloading.
        /// </summary>
        public bool NeedToDownloadData()
        {
            return (NeedToDownloadVideo() || NeedToDownloadSubtitles());
        }

        /// <summary>
        /// Uninitialised makes NeedToDownloadSubtitles return true again for a topic that has
        /// subtitles.
        /// </summary>
        public void ForceStubtitleDownload()
        {
            subtitleDownloadState = DownloadState.Uninitialised;
        }

        /// <summary>
        /// Compares URLs position by position, so the same URLs in another order count as changed.
        /// Example: local [a, b] and server [b, a] give false. A null local list or a different
        /// count also gives false.
        /// </summary>
        public bool CompareServerVideos(QD_MediaAsset[] serverMedia)
        {
            if (localMedia == null)
            {
                return false;
            }

            if (serverMedia.Length != localMedia.Length)
            {
                return false;
            }


            for (int i = 0; i < localMedia.Length; i++)
            {
                if (localMedia[i].video_url != serverMedia[i].video_url)
                {
                    Debug.Log(localMedia[i].video_url + " != " + serverMedia[i].video_url);
                    return false;
                }

            }

            return true;
        }

        /// <summary>
        /// Same positional rule as CompareServerVideos, applied to subtitles_url and without
        /// logging.
        /// </summary>
        public bool CompareServerSubtitle(QD_MediaAsset[] serverMedia)
        {
            if (localMedia == null)
            {
                return false;
            }

            if (serverMedia.Length != localMedia.Length)
            {
                return false;
            }

            for (int i = 0; i < localMedia.Length; i++)
            {
                if (localMedia[i].subtitles_url != serverMedia[i].subtitles_url)
                {
                    return false;
                }

            }

            return true;
        }



    }

    /// <summary>
    /// The array sits inside a class because JsonUtility cannot serialise a bare top-level array;
    /// the base type supplies Load and Save.
    /// </summary>
    [Serializable]
    public class TopicAnimations : playerPrefsLoadSave
    {
        public TopicAnimation[] topicAnimations = new TopicAnimation[] { };

    }

    /// <summary>
    /// Carried in HTTPRequest.Tag so the shared callbacks know which topic and which part a
    /// response belongs to.
    /// </summary>
    public class DownloadVideoData
    {
        public int topicAnimationIndex;
        public int countName;

        public DownloadVideoData(int topicAnimationIndex, int countName)
        {
            this.topicAnimationIndex = topicAnimationIndex;
            this.countName = countName;
        }
    }

    /// <summary>
    /// The constructor starts an asynchronous WebClient download of part 0's subtitles;
    /// HandleDownloadComplete finishes the work later.
    /// </summary>
    public class SubtitleDownload
    {
        public int topicIndex;
        public TopicAnimations topicAnimationsData;
        public string destination;

        public SubtitleDownload(int topicIndex, TopicAnimations topicAnimationsData)
        {
            this.topicIndex = topicIndex;
            this.topicAnimationsData = topicAnimationsData;
            // Only part 0 is fetched on this path.
            destination = topicAnimationsData.topicAnimations[topicIndex].LocalFullPathSubtitles(0);
            Uri uri = new Uri(topicAnimationsData.topicAnimations[topicIndex].localMedia[0].subtitles_url);

            using (WebClient client = new WebClient())
            {
                client.DownloadFileCompleted += HandleDownloadComplete;
                try
                {
                    topicAnimationsData.topicAnimations[topicIndex].videoDownloadState = DownloadState.Downloading;
                    // Returns at once; the outcome arrives in HandleDownloadComplete through
                    // e.Error.
                    client.DownloadFileAsync(uri, destination);
                }
                catch (Exception ex)
                {
                    // This catch covers only errors raised while starting the download; transfer
                    // failures arrive in the completion handler.
                    Debug.LogError("Failed to download file due to " + ex);
                }
            }
        }

        /// <summary>
        /// On success it rewrites the file in place with the same length, so nothing needs
        /// truncating; on failure it empties the file and marks the subtitles Error.
        /// </summary>
        public void HandleDownloadComplete(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                using (FileStream fs = new FileStream(destination, FileMode.Open, FileAccess.ReadWrite))
                {
                    // The int cast limits this to files below 2 GB.
                    byte[] data = new byte[(int)fs.Length];
                    fs.Read(data, 0, (int)fs.Length);

                    // Replace right single quotation marks (0x92) with apostrophes.
                    for (int i = 0; i < (int)fs.Length; i++)
                    {
                        if (data[i] == 146)
                        {
                            data[i] = 39;
                        }
                    }

                    // Rewinding puts the write over the original bytes; the length is unchanged,
                    // so no stale tail remains.
                    fs.Position = 0;
                    fs.Write(data, 0, (int)fs.Length);
                    fs.Flush();
                    fs.Close();
                    topicAnimationsData.topicAnimations[topicIndex].subtitleDownloadState = DownloadState.Downloaded;
                }
            }
            else
            {
                // Empties the partial file instead of deleting it, so existence checks still find
                // a zero-length file.
                using (FileStream fs = new FileStream(destination, FileMode.Truncate))
                {
                    fs.Flush();
                    fs.Close();
                }
                Debug.LogError(e.Error.ToString() + " " + destination);
                topicAnimationsData.topicAnimations[topicIndex].subtitleDownloadState = DownloadState.Error;
            }
        }
    }

    /// <summary>
    /// The WebClient route for part 0's video, with progress reported through
    /// HandleDownloadProgress.
    /// </summary>
    public class VideoDownload
    {
        public int topicIndex;
        public TopicAnimations topicAnimationsData;
        public string destination;

        public VideoDownload(int topicIndex, TopicAnimations topicAnimationsData)
        {
            this.topicIndex = topicIndex;
            this.topicAnimationsData = topicAnimationsData;
            destination = TopicAnimation.GetFullPathFromFilename(topicAnimationsData.topicAnimations[topicIndex].localFilenames[0]);
            Uri uri = new Uri(topicAnimationsData.topicAnimations[topicIndex].localMedia[0].video_url);

            using (WebClient client = new WebClient())
            {
                client.DownloadProgressChanged += HandleDownloadProgress;
                client.DownloadFileCompleted += HandleDownloadComplete;
                try
                {
                    topicAnimationsData.topicAnimations[topicIndex].videoDownloadState = DownloadState.Downloading;
                    client.DownloadFileAsync(uri, destination);
                }
                catch (Exception ex)
                {
                    Debug.LogError("Failed to download file due to " + ex);
                }
            }
        }

        /// <summary>
        /// Takes the total from the quiz data's part 0 length rather than from the response.
        /// Example: a length of 50,000,000 at 40 percent gives 50,000,000 × 40 / 100 = 20,000,000
        /// bytes; multiplying before dividing keeps whole-byte precision.
        /// </summary>
        public void HandleDownloadProgress(object sender, DownloadProgressChangedEventArgs e)
        {
            TopicAnimation topic = topicAnimationsData.topicAnimations[topicIndex];
            topic.downloadedLength = GameDataJSON_Data.data.quiz.topic[topicIndex].mediaAssets[0].Video_url_length;
            topic.downloadedBytes = topic.downloadedLength * e.ProgressPercentage;
            topic.downloadedBytes /= 100;
            // Needs progress to have at least one entry, which InitialiseDataFromQuizData ensures
            // for a topic with media.
            topic.progress[0] = e.ProgressPercentage / 100f;
            TopicVideoManagerMP4.Instance.CalcDownloadedAmounts();
        }

        public void HandleDownloadComplete(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                topicAnimationsData.topicAnimations[topicIndex].videoDownloadState = DownloadState.Downloaded;
            }
            else
            {
                // As with subtitles, a failed video is left as an empty file rather than removed.
                using (FileStream fs = new FileStream(destination, FileMode.Truncate))
                {
                    fs.Flush();
                    fs.Close();
                }
                Debug.LogError(e.Error.ToString() + " " + destination);
                topicAnimationsData.topicAnimations[topicIndex].videoDownloadState = DownloadState.Error;
            }
        }
    }

    /// <summary>
    /// Wraps to 0 after the last record. Example: with 3 records and an index of 2, the index
    /// becomes 3, then 0.
    /// </summary>
    public TopicAnimation DEBUG_GetNextTopic()
    {
        DEBUG_videoTopicIndex++;
        if (DEBUG_videoTopicIndex >= topicAnimationsData.topicAnimations.Length) { DEBUG_videoTopicIndex = 0; }

        return topicAnimationsData.topicAnimations[DEBUG_videoTopicIndex];
    }

    /// <summary>
    /// Replaced wholesale by LoadVideoData and resized by InitialiseDataFromQuizData.
    /// </summary>
    public TopicAnimations topicAnimationsData = new TopicAnimations();

    /// <summary>
    /// A second copy destroys itself before touching the images or Instance, so only the surviving
    /// object toggles them and installs the certificate callback.
    /// </summary>
    void Awake()
    {
        if (Instance != null)
        {
            DestroyImmediate(gameObject);
            return;
        }
        else if (imageToDisable != null)
        {
            imageToDisable.SetActive(false);
        }

        if (imageToEnable != null)
        {
            imageToEnable.SetActive(true);
        }

        Instance = this;
        // Keeps the object, and the coroutines it runs, alive across scene loads.
        DontDestroyOnLoad(gameObject);

        // ServicePointManager's callback is process-wide, so it applies to the System.Net requests
        // such as the WebClient paths.
        ServicePointManager.ServerCertificateValidationCallback = MyRemoteCertificateValidationCallback;

    }

    /// <summary>
    /// Returns false at once for a name mismatch or a missing certificate and true when there are
    /// no policy errors. Otherwise every chain status other than RevocationStatusUnknown triggers a
    /// rebuild of the chain with online revocation checks over the whole chain, and the first
    /// failed rebuild ends the loop with false.
    /// </summary>
    public bool MyRemoteCertificateValidationCallback(System.Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        bool isOk = true;
        if ((sslPolicyErrors & (SslPolicyErrors.RemoteCertificateNameMismatch | SslPolicyErrors.RemoteCertificateNotAvailable)) != SslPolicyErrors.None)
        {
            return false;
        }
        // If there are errors in the certificate chain, look at each error to determine the cause.
        if (sslPolicyErrors != SslPolicyErrors.None)
        {
            for (int i = 0; i < chain.ChainStatus.Length; i++)
            {
                if (chain.ChainStatus[i].Status == X509ChainStatusFlags.RevocationStatusUnknown)
                {
                    continue;
                }
                chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
                chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                // Gives the revocation lookup one minute.
                chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
                chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;
                // The cast needs the certificate to be an X509Certificate2 at run time; any other
                // type throws.
                bool chainIsValid = chain.Build((X509Certificate2)certificate);
                if (!chainIsValid)
                {
                    isOk = false;
                    break;
                }
            }
        }
        return isOk;
    }

    /// <summary>
    /// Tries the encoded "_bin" key first, then the older plain JSON key, and finally falls back to
    /// an empty TopicAnimations, so topicAnimationsData is non-null after a normal return.
    /// </summary>
    public void LoadVideoData()
    {
        topicAnimationsData = playerPrefsLoadSave.Load<TopicAnimations>("TopicAnimationsData_bin", true);
        if (topicAnimationsData == null)
        {
            // Check for unencoded data - We transitioned data to Base64 - Leave for some time as users migrate over to Base64
            string loadText = playerPrefsLoadSave.Load<string>("TopicAnimationsData", false);
            if (loadText != null)
            {
                Debug.Log(loadText);
                
            }
            topicAnimationsData = JsonUtility.FromJson<TopicAnimations>(loadText);
            
            if (topicAnimationsData == null)
            {
                Debug.Log("Failed to convert json - topicAnimationsData is null");
                topicAnimationsData = new TopicAnimations();

            }
        }
    }

    /// <summary>
    /// Does nothing when GeneralData.DontAccessInternet is true; otherwise it stores under the same
    /// key and flag that LoadVideoData reads first.
    /// </summary>
    public void SaveVideoData()
    {
        if (GeneralData.DontAccessInternet())
        {
            return;
        }

        string saveText = JsonUtility.ToJson(topicAnimationsData);
        playerPrefsLoadSave.Save<TopicAnimations>("TopicAnimationsData_bin", topicAnimationsData, true);

    }

    /// <summary>
    /// Saving on pause means states reached so far survive the app being backgrounded and closed.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        // Check if the game is going to pause
        if (pauseStatus)
        {
            SaveVideoData();
        }
    }

    void OnDestroy()
    {
    }

    /// <summary>
    /// True for an empty name list; the first missing file gives false.
    /// </summary>
    public bool SubtitleFilesExist(TopicAnimation topicToCheck)
    {
        foreach (string filenameFull in topicToCheck.localFilenamesSubtitles)
        {
            if (File.Exists(TopicAnimation.GetFullPathFromFilename(filenameFull)) == false)
            {
                return false;
            }
        }

        return true;
    }

    public bool VideoFilesExist(TopicAnimation topicToCheck)
    {
        foreach (string filenameFull in topicToCheck.localFilenames)
        {
            if (File.Exists(TopicAnimation.GetFullPathFromFilename(filenameFull)) == false)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Parts are checked by position against serverMedia. Each part is matched by MD5 when the
    /// server gives one, otherwise by byte size when that is non-zero, otherwise by existence
    /// alone. An empty name list gives true.
    /// </summary>
    public bool VideoFilesExistAndCorrectSize(TopicAnimation topicToCheck, QD_MediaAsset[] serverMedia)
    {
        // Fewer server entries than local names cannot be matched position by position, so the
        // check fails.
        if (serverMedia.Length < topicToCheck.localFilenames.Length)
        {
            Debug.LogWarning("serverMedia length does not match topicToCheck.localFilenames Length " + serverMedia.Length + " and " + topicToCheck.localFilenames.Length);
            return false;
        }

        int count = 0;
        foreach (string filenameFull in topicToCheck.localFilenames)
        {
            string fullLocalPath = TopicAnimation.GetFullPathFromFilename(filenameFull);
            if (File.Exists(fullLocalPath) == false)
            {
                return false;
            }

            // QC-576 Added check for MD5
            if (serverMedia[count].Video_md5 != null && serverMedia[count].Video_md5 != String.Empty)
            {
                try { 
                    // CalculateMD5 catches its own failures and returns an empty string, which
                    // never equals a non-empty server hash, so an unreadable file fails here.
                    string localMD5 = CalculateMD5(fullLocalPath);
                    if (localMD5 != serverMedia[count].Video_md5) {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("VideoFilesExistAndCorrectSize Exception :" + ex.Message);
                }

            }
            else { 
                // A zero length means the server gave no size, so the file only has to exist.
                if (serverMedia[count].Video_url_length == 0)
                {
                    Debug.LogWarning("serverMedia[count].video_url_length == 0, ignoring length check for " + serverMedia[count].video_url);
                }
                else
                {

                    FileInfo fi = new FileInfo(fullLocalPath);

                    // Example: a 1,048,576-byte file against a server length of 1,048,000 fails
                    // and logs both numbers.
                    if (fi.Length != serverMedia[count].Video_url_length)
                    {
                        Debug.LogError("fi.Length (" + fi.Length + ") != serverMedia[count].Video_url_length (" + serverMedia[count].Video_url_length + ") " + fullLocalPath + " " +
                                       serverMedia[count].video_url);
                        return false;
                    }
                }
            }

            count++;
        }

        return true;
    }


    /// <summary>
    /// Resets the state before deleting, so the topic reads as needing a download even if a delete
    /// fails; each failure is logged and the loop moves on.
    /// </summary>
    public void DeleteLocalVideoFilesForTopic(TopicAnimation topicToDelete)
    {
        topicToDelete.videoDownloadState = DownloadState.Uninitialised;

        foreach (string filenameFull in topicToDelete.localFilenames)
        {
            try
            {
                File.Delete(TopicAnimation.GetFullPathFromFilename(filenameFull));
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }
    }

    public void DeleteLocalSubtitleFilesForTopic(TopicAnimation topicToDelete)
    {
        topicToDelete.subtitleDownloadState = DownloadState.Uninitialised;

        foreach (string filenameFull in topicToDelete.localFilenamesSubtitles)
        {
            try
            {
                File.Delete(TopicAnimation.GetFullPathFromFilename(filenameFull));
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }
    }

    /// <summary>
    /// Resets and deletes both kinds of file for one topic.
    /// </summary>
    public void DeleteLocalFilesForTopic(TopicAnimation topicToDelete)
    {
        DeleteLocalVideoFilesForTopic(topicToDelete);
        DeleteLocalSubtitleFilesForTopic(topicToDelete);
    }

    /// <summary>
    /// First deletes every file in the download folder whose extension is exactly ".mp4" (the
    /// comparison is case-sensitive), then resets each topic's state. It needs at least as many
    /// records as quiz topics.
    /// </summary>
    public void DeleteLocal_VideoFiles()
    {
        string[] files = Directory.GetFiles(GeneralData.GetFullPath());
        foreach (string file in files)
        {
            string Extension = Path.GetExtension(file);
            Debug.Log("filename : " + file + " Ext:" + Extension);

            if (Extension == ".mp4")
            {
                File.Delete(file);
            }
        }

        for (int i = 0; i < GameDataJSON_Data.data.quiz.topic.Count; i++)
        {
            DeleteLocal_Video_FilesForTopic(topicAnimationsData.topicAnimations[i]);
        }
    }

    /// <summary>
    /// Resets subtitle states and deletes the named subtitle files for each quiz topic; it needs as
    /// many records as quiz topics.
    /// </summary>
    public void DeleteLocal_Subtitles()
    {
        for (int i = 0; i < GameDataJSON_Data.data.quiz.topic.Count; i++)
        {
            DeleteLocal_Subtitle_FilesForTopic(topicAnimationsData.topicAnimations[i]);
        }
    }

    /// <summary>
    /// Checks existence first and logs any failure, so callers can pass names that were never
    /// downloaded.
    /// </summary>
    public void DeleteLocalFile(string localFilename)
    {
        try
        {
            string path = TopicAnimation.GetFullPathFromFilename(localFilename);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }
    }

    /// <summary>
    /// Like DeleteLocalVideoFilesForTopic, but each delete goes through DeleteLocalFile's existence
    /// check.
    /// </summary>
    public void DeleteLocal_Video_FilesForTopic(TopicAnimation topicToDelete)
    {
        topicToDelete.videoDownloadState = DownloadState.Uninitialised;

        foreach (string filenameFull in topicToDelete.localFilenames)
        {
            DeleteLocalFile(filenameFull);
        }
    }

    public void DeleteLocal_Subtitle_FilesForTopic(TopicAnimation topicToDelete)
    {
        topicToDelete.subtitleDownloadState = DownloadState.Uninitialised;

        foreach (string filenameFull in topicToDelete.localFilenamesSubtitles)
        {
            DeleteLocalFile(filenameFull);
        }
    }

    /// <summary>
    /// Null or media-less topics and an empty server hash all pass; only part 0's subtitle file is
    /// hashed.
    /// </summary>
    bool CheckSubtitleMD5(TopicAnimation topicAnimation)
    {
        if (topicAnimation == null)
        {
            return true;
        }

        if (topicAnimation.localMedia.Length == 0)
        {
            return true;
        }

        string serverMD5 = topicAnimation.localMedia[0].subtitles_url_md5;
        if (serverMD5 != null && serverMD5 != string.Empty)
        {
            string localPath = topicAnimation.LocalFullPathSubtitles(0);
            string localMD5 = CalculateMD5(localPath);
            if (localMD5 != serverMD5)
            {
                Debug.LogError("MD5 failed for " + localPath + " server: " + serverMD5 + " local: " + localMD5);
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Keeps only the text after the last separator. Example: a URL ending in "/v/clip1.mp4" gives
    /// "clip1.mp4", so two URLs ending in the same name share one local file.
    /// </summary>
    public string URLtoLocalFilename(string url)
    {
        return Path.GetFileName(url);
    }

    /// <summary>
    /// Returns true when any topic's files had to be reset. Video names are rebuilt when the URLs
    /// changed, the part count differs or a file fails the size or MD5 check; subtitle names are
    /// rebuilt on the matching subtitle conditions. Returns false without changes when the quiz
    /// data is not loaded.
    /// </summary>
    public bool InitialiseDataFromQuizData()
    {
        bool needsDownload = false;

        if (GameDataJSON_Data.data == null)
        {
            return false;
        }

        if (GameDataJSON_Data.data.quiz == null)
        {
            return false;
        }

        // Only logged; the code carries on with zero topics.
        if (GameDataJSON_Data.data.quiz.topic.Count == 0)
        {
            Debug.LogError("GameDataJSON_Data.data.quiz.topic.Count == 0 - Quiz data not loaded? App will crash!");
        }

        if (topicAnimationsData == null)
        {
            Debug.LogError("topicAnimationsData is null");
            topicAnimationsData = new TopicAnimations();
        }

        if (topicAnimationsData.topicAnimations == null)
        {
            Debug.LogError("topicAnimationsData.topicAnimations is null");
        }

        // A count mismatch replaces every record, dropping all saved states even for topics that
        // still match. Example: 5 saved records and 6 server topics give 6 fresh records.
        if (topicAnimationsData.topicAnimations.Length != GameDataJSON_Data.data.quiz.topic.Count)
        {
            topicAnimationsData.topicAnimations = new TopicAnimation[GameDataJSON_Data.data.quiz.topic.Count];
            for (int i = 0; i < GameDataJSON_Data.data.quiz.topic.Count; i++)
            {
                topicAnimationsData.topicAnimations[i] = new TopicAnimation();
            }
        }

        for (int topicIndex = 0; topicIndex < GameDataJSON_Data.data.quiz.topic.Count; topicIndex++)
        {
            TopicAnimation topic = topicAnimationsData.topicAnimations[topicIndex];
            QD_MediaAsset[] serverMedia = GameDataJSON_Data.data.quiz.topic[topicIndex].mediaAssets;
            int mediaCount = serverMedia.Length;

            bool notEnoughFiles = topic.localFilenames.Length != mediaCount;
            // May hash every part file of the topic, which is the slow step on large videos.
            bool filesInvalid = !VideoFilesExistAndCorrectSize(topic, serverMedia);
            bool videosChanged = !topic.CompareServerVideos(serverMedia);

            if (videosChanged || notEnoughFiles || filesInvalid)
            {
                needsDownload = true;
                if (notEnoughFiles)
                {
                    Debug.Log("notEnoughFiles got:" + topic.localFilenames.Length + " want:" + mediaCount);
                }

                // Old files are deleted under their old names before the names are replaced, and
                // then the new name is deleted too, so a stale file under the new name cannot pass
                // as downloaded.
                DeleteLocal_Video_FilesForTopic(topic);
                topic.localFilenames = new string[mediaCount];
                topic.progress = new float[mediaCount];

                for (int part = 0; part < mediaCount; part++)
                {
                    string localFilename = URLtoLocalFilename(serverMedia[part].video_url);
                    DeleteLocalFile(localFilename);
                    topic.localFilenames[part] = localFilename;
                    topic.progress[part] = 0f;
                }
            }

            // CompareServerSubtitle still sees the previous localMedia here, because the server
            // list is adopted only at the end of the loop.
            if (!topic.CompareServerSubtitle(serverMedia) || topic.localFilenamesSubtitles.Length != mediaCount || !SubtitleFilesExist(topic) || !CheckSubtitleMD5(topic))
            {
                // A topic whose subtitles were FileNotFound keeps its names and state, so they are
                // not requested again on this path.
                if (topic.subtitleDownloadState != DownloadState.FileNotFound)
                {
                    needsDownload = true;
                    DeleteLocal_Subtitle_FilesForTopic(topic);
                    topic.localFilenamesSubtitles = new string[mediaCount];

                    // The video block may already have resized progress; it is only reallocated
                    // when the length is still wrong.
                    if (topic.progress.Length != mediaCount)
                    {
                        topic.progress = new float[mediaCount];
                    }

                    for (int part = 0; part < mediaCount; part++)
                    {
                        string localFilename = URLtoLocalFilename(serverMedia[part].subtitles_url);
                        DeleteLocalFile(localFilename);
                        topic.localFilenamesSubtitles[part] = localFilename;
                        topic.progress[part] = 0f;
                    }
                }
            }

            // Must run after both comparisons; adopting the server list earlier would make them
            // always report a match.
            topic.localMedia = serverMedia;
        }

        return needsDownload;
    }

    /// <summary>
    /// True when an earlier part has the same video_url, where earlier means any part of a lower
    /// topic or a lower part of the same topic. Example: with URL X at topic 0, part 0 and at topic
    /// 2, part 1, IsDuplicate(2, 1) is true and IsDuplicate(0, 0) is false.
    /// </summary>
    bool IsDuplicate(int currentTopicCount, int currentSectioCount)
    {
        for (int topicCount = 0; topicCount <= currentTopicCount; topicCount++)
        {
            if (topicAnimationsData.topicAnimations[topicCount].localMedia.Length > 0)
            {
                for (int sectionCount = 0; sectionCount < topicAnimationsData.topicAnimations[topicCount].localMedia.Length; sectionCount++)
                {
                    if (topicCount == currentTopicCount && sectionCount >= currentSectioCount)
                    {
                        return false;
                    }

                    if (topicAnimationsData.topicAnimations[topicCount].localMedia[sectionCount].video_url == topicAnimationsData.topicAnimations[currentTopicCount].localMedia[currentSectioCount].video_url)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Counts up to two per topic, one for video data and one for subtitles, rather than files or
    /// bytes. Example: a topic with valid videos but Uninitialised subtitles gets 1 from
    /// NeedToDownloadData and 1 from NeedToDownloadSubtitles, so 2. With forceVideoLoad it returns
    /// the record count.
    /// </summary>
    public int CalculateFilesToDownload()
    {
        if (GeneralData.forceVideoLoad)
        {
            return topicAnimationsData.topicAnimations.Length;
        }

        int filesToDownload = 0;
        for (int topicIndex = 0; topicIndex < GameDataJSON_Data.data.quiz.topic.Count; topicIndex++)
        {
            // A quiz topic without a saved record counts once.
            if (topicAnimationsData.topicAnimations.Length <= topicIndex)
            {
                filesToDownload++;
                continue;
            }

            TopicAnimation topic = topicAnimationsData.topicAnimations[topicIndex];
            QD_MediaAsset[] serverMedia = GameDataJSON_Data.data.quiz.topic[topicIndex].mediaAssets;

            bool filesInvalid = !VideoFilesExistAndCorrectSize(topic, serverMedia);
            bool notEnoughFiles = topic.localFilenames.Length != serverMedia.Length;

            // NeedToDownloadData can settle a topic without subtitles as Downloaded through its
            // side effect, but only when the video check is false.
            if (filesInvalid || notEnoughFiles || topic.NeedToDownloadData())
            {
                filesToDownload++;
            }

            if (topic.NeedToDownloadSubtitles())
            {
                filesToDownload++;
            }
            else if (topic.localMedia.Length > 0)
            {
                // Reached only for a topic with media; one with none has no subtitles to check.
                string serverMD5 = topic.localMedia[0].subtitles_url_md5;
                if (serverMD5 != null && serverMD5 != string.Empty)
                {
                    string localMD5 = CalculateMD5(topic.LocalFullPathSubtitles(0));
                    if (localMD5 != serverMD5)
                    {
                        filesToDownload++;
                    }
                }
            }
        }

        return filesToDownload;
    }

    /// <summary>
    /// Mirrors coroutineRunning.
    /// </summary>
    public bool AreVideosDownloading()
    {
        return coroutineRunning;
    }

    /// <summary>
    /// Ignores a call while a run is in progress. With forceVideoLoad, every topic whose first
    /// entry has a video_url is reset to be fetched again, and topics without one are marked done
    /// so the waits in DownloadVideosAsync do not block on them.
    /// </summary>
    public void DownloadVideos()
    {
        if (coroutineRunning)
        {
            return;
        }

        coroutineRunning = true;

        if (GeneralData.forceVideoLoad)
        {
            for (int topicIndex = 0; topicIndex < GameDataJSON_Data.data.quiz.topic.Count; topicIndex++)
            {
                TopicAnimation topic = topicAnimationsData.topicAnimations[topicIndex];
                if (topic.localMedia.Length > 0 && topic.localMedia[0].video_url != null)
                {
                    topic.videoDownloadState = DownloadState.Uninitialised;
                    topic.subtitleDownloadState = DownloadState.Uninitialised;
                }
                else
                {
                    topic.videoDownloadState = DownloadState.Downloaded;
                    topic.subtitleDownloadState = DownloadState.Downloaded;
                }
            }
        }

        downloadCoroutine = StartCoroutine(DownloadVideosAsync());
    }

    /// <summary>
    /// True when the user has not opted out of requiring WiFi and GeneralData reports no LAN
    /// internet access.
    /// </summary>
    public bool FailedWIFI()
    {
        if (global::DownloadVideos.instance.dontWantWIFI == false && GeneralData.HaveLANInternetAccess() == false)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Shows the dialogue only when no error panel is open, with an estimate of the remaining bytes
    /// times 1.2 in whole MB. Example: 300 MB total with 100 MB done gives 200 × 1.2 = 240 MB.
    /// </summary>
    void SetWifiError()
    {
        if (GeneralData.Instance.serverPanel.ErrorOn() == false)
        {
            GeneralData.Instance.serverPanel.errorScreen.gameObject.SetActive(true);
            CalcDownloadedAmounts();

            int potentialDataUsage = (int)((Instance.downloadLength - Instance.downloadedAmount) * 1.2f);
            string message = translate.instance.ConvertString("Cannot find WiFi. Potential data usage");
            message += "\n\n";
            message = message + (potentialDataUsage / (1024 * 1024)).ToString() + "MB";

            GeneralData.Instance.serverPanel.errorScreen.SetupDialogue(message, new DialogueResponseCallback(global::DownloadVideos.instance.RetryWIFI), "Continue Without Wifi");
        }
    }

    /// <summary>
    /// Acts only when the topic is Downloading; Downloaded (a duplicate) and FileNotFound skip the
    /// request. It waits for WiFi, or for the user to decline it, deletes the part file and sends a
    /// streaming request, then ends at once; DownloadVideoAsync follows completion through
    /// partLoaded and the topic state.
    /// </summary>
    public IEnumerator DownloadVideoPartAsync(int topicAnimationIndex, int countName)
    {
        partLoaded = false;

        if (topicAnimationsData.topicAnimations[topicAnimationIndex].videoDownloadState == DownloadState.Downloading)
        {
            // Wait until WiFi is available (or declined) and no error dialogue is showing.
            while (true)
            {
                if (FailedWIFI())
                {
                    SetWifiError();
                }
                else if (GeneralData.Instance.serverPanel.ErrorOn() == false)
                {
                    break;
                }
                // Polling every 2 seconds; SetWifiError's own guard stops the dialogue from being
                // opened again while it shows.
                yield return new WaitForSeconds(2f);
            }

            HTTPRequest request = new HTTPRequest(new Uri(topicAnimationsData.topicAnimations[topicAnimationIndex].localMedia[countName].video_url), VideoPartDownloaded);

            // The streaming callback appends to this file, so it must start empty.
            DeleteLocalFile(topicAnimationsData.topicAnimations[topicAnimationIndex].localFilenames[countName]);
            topicAnimationsData.topicAnimations[topicAnimationIndex].progress[countName] = 0f;
            topicAnimationsData.topicAnimations[topicAnimationIndex].videoDownloadState = DownloadState.Downloading;
            topicAnimationsData.topicAnimations[topicAnimationIndex].downloadedBytes = 0;

            request.Tag = new DownloadVideoData(topicAnimationIndex, countName);
            request.OnProgress = VideoPartDownloadedProgress;
            // Streaming hands the body to VideoPartDownloaded in 512 KiB fragments as they arrive
            // rather than holding the whole video; the streaming timeout and the disabled cache
            // apply to this request.
            request.UseStreaming = true;
            request.EnableTimoutForStreaming = true;
            request.StreamFragmentSize = 512 * 1024;
            request.DisableCache = true;
            request.Send();

            yield return null;
        }
    }

    /// <summary>
    /// Set true by VideoPartDownloaded when a stream finishes and reset before each part is
    /// requested.
    /// </summary>
    public bool partLoaded { get; private set; }

    /// <summary>
    /// Acts on the topic DownloadVideosAsync is currently on; the part loop in DownloadVideoAsync
    /// waits while that topic is in Error, and TryAgain releases it after a 3-second pause.
    /// </summary>
    public void TryAgain()
    {
        if (topicAnimationIndex < topicAnimationsData.topicAnimations.Length)
        {
            topicAnimationsData.topicAnimations[topicAnimationIndex].videoDownloadState = DownloadState.TryAgain;
        }
    }

    /// <summary>
    /// Fetches a topic's video parts one after another, then sends all its subtitle requests at
    /// once. Topics without a video or subtitle URL are marked Downloaded for that kind straight
    /// away.
    /// </summary>
    public IEnumerator DownloadVideoAsync(int topicAnimationIndex)
    {
        if (topicAnimationsData.topicAnimations[topicAnimationIndex].HasLocalVideo())
        {
            if (topicAnimationsData.topicAnimations[topicAnimationIndex].NeedToDownloadVideo())
            {
                // A refetched video always brings its subtitles again as well.
                topicAnimationsData.topicAnimations[topicAnimationIndex].ForceStubtitleDownload();
                topicAnimationsData.topicAnimations[topicAnimationIndex].progress = new float[topicAnimationsData.topicAnimations[topicAnimationIndex].localMedia.Length];

                for (int part = 0; part < topicAnimationsData.topicAnimations[topicAnimationIndex].localMedia.Length; part++)
                {
                    // Every pass overwrites the single topic-wide state; the part loop below sets
                    // it again for each part before that part is started.
                    if (IsDuplicate(topicAnimationIndex, part))
                    {
                        topicAnimationsData.topicAnimations[topicAnimationIndex].videoDownloadState = DownloadState.Downloaded;
                    }
                    else
                    {
                        topicAnimationsData.topicAnimations[topicAnimationIndex].videoDownloadState = DownloadState.Downloading;
                    }
                }

                int countPart = 0;
                while (countPart < topicAnimationsData.topicAnimations[topicAnimationIndex].localMedia.Length)
                {
                    partLoaded = false;

                    // Holds here until something moves the state out of Error, for example
                    // TryAgain or ClearErrors.
                    while (topicAnimationsData.topicAnimations[topicAnimationIndex].videoDownloadState == DownloadState.Error)
                    {
                        yield return new WaitForSeconds(0.1f);
                    }

                    if (topicAnimationsData.topicAnimations[topicAnimationIndex].videoDownloadState == DownloadState.TryAgain)
                    {
                        yield return new WaitForSeconds(3f);
                        topicAnimationsData.topicAnimations[topicAnimationIndex].videoDownloadState = DownloadState.Downloading;
                    }

                    // Each part sets the state again, as the previous part left it Downloaded: a
                    // duplicate part whose file an earlier part fetched is Downloaded and not
                    // requested, any other part Downloading so that it is requested (a duplicate of
                    // a file the server did not give then ends FileNotFound like that one). After a
                    // FileNotFound part the rest are skipped.
                    if (topicAnimationsData.topicAnimations[topicAnimationIndex].videoDownloadState != DownloadState.FileNotFound)
                    {
                        topicAnimationsData.topicAnimations[topicAnimationIndex].videoDownloadState = IsDuplicate(topicAnimationIndex, countPart) && File.Exists(TopicAnimation.GetFullPathFromFilename(topicAnimationsData.topicAnimations[topicAnimationIndex].localFilenames[countPart])) ? DownloadState.Downloaded : DownloadState.Downloading;
                    }

                    // Started without waiting; completion is observed by polling in the loop
                    // below.
                    StartCoroutine(DownloadVideoPartAsync(topicAnimationIndex, countPart));

                    // Waiting ends on partLoaded, FileNotFound, Error or Downloaded (a duplicate part,
                    // which is not requested). FileNotFound moves the counter on inside the loop and
                    // again after it, since the state is not Error, so the following part is skipped.
                    while (partLoaded == false)
                    {
                        if (topicAnimationsData.topicAnimations[topicAnimationIndex].videoDownloadState == DownloadState.FileNotFound)
                        {
                            countPart++;
                            break;
                        }

                        if (topicAnimationsData.topicAnimations[topicAnimationIndex].videoDownloadState == DownloadState.Error || topicAnimationsData.topicAnimations[topicAnimationIndex].videoDownloadState == DownloadState.Downloaded)
                        {
                            break;
                        }

                        yield return new WaitForSeconds(0.1f);
                    }

                    // On Error the counter stays, so the same part is requested again once the
                    // state leaves Error.
                    if (topicAnimationsData.topicAnimations[topicAnimationIndex].videoDownloadState != DownloadState.Error)
                    {
                        countPart++;
                    }
                }
            }
        }
        else
        {
            topicAnimationsData.topicAnimations[topicAnimationIndex].videoDownloadState = DownloadState.Downloaded;
        }

        // This runs only after the video loop above, so subtitles follow the video parts.
        if (topicAnimationsData.topicAnimations[topicAnimationIndex].HasLocalSubtitles())
        {
            if (topicAnimationsData.topicAnimations[topicAnimationIndex].NeedToDownloadSubtitles())
            {
                // Stays Uninitialised until a callback arrives; every part's callback sets the
                // single topic-wide state, so the last response to arrive decides it.
                topicAnimationsData.topicAnimations[topicAnimationIndex].subtitleDownloadState = DownloadState.Uninitialised;

                for (int part = 0; part < topicAnimationsData.topicAnimations[topicAnimationIndex].localMedia.Length; part++)
                {
                    HTTPRequest request = new HTTPRequest(new Uri(topicAnimationsData.topicAnimations[topicAnimationIndex].localMedia[part].subtitles_url), VideoSubtitlesDownloaded);
                    // countName selects which subtitle file name each response is written to.
                    request.Tag = new DownloadVideoData(topicAnimationIndex, part);
                    request.DisableCache = true;
                    request.Send();
                }
            }
        }
        else
        {
            topicAnimationsData.topicAnimations[topicAnimationIndex].subtitleDownloadState = DownloadState.Downloaded;
        }
    }

    /// <summary>
    /// The topic DownloadVideosAsync is on; TryAgain reads it.
    /// </summary>
    public int topicAnimationIndex { get; private set; }

    /// <summary>
    /// Repeats whole passes until verification succeeds. errorLoops counts failed passes, and from
    /// the sixth pass on a subtitle MD5 mismatch no longer fails the pass, while a video MD5
    /// mismatch still does.
    /// </summary>
    public IEnumerator DownloadVideosAsync()
    {
        int errorLoops = 0;

        while (true)
        {
            // Each pass restarts at topic 0; topics already Downloaded send no requests, because
            // NeedToDownloadVideo and NeedToDownloadSubtitles are false for them.
            topicAnimationIndex = 0;
            while (topicAnimationIndex < GameDataJSON_Data.data.quiz.topic.Count)
            {
                StartCoroutine(DownloadVideoAsync(topicAnimationIndex));

                // When a video is fetched again its subtitles are first reset to Uninitialised, so
                // this wait also spans the video parts.
                while (topicAnimationsData.topicAnimations[topicAnimationIndex].subtitleDownloadState != DownloadState.Downloaded)
                {
                    DownloadState subtitleState = topicAnimationsData.topicAnimations[topicAnimationIndex].subtitleDownloadState;
                    if (subtitleState == DownloadState.TryAgain || subtitleState == DownloadState.Error || subtitleState == DownloadState.FileNotFound)
                    {
                        break;
                    }
                    Debug.Log("Subtitles wait " + topicAnimationIndex);
                    yield return new WaitForSeconds(0.1f);
                }

                while (topicAnimationsData.topicAnimations[topicAnimationIndex].videoDownloadState != DownloadState.Downloaded)
                {
                    DownloadState videoState = topicAnimationsData.topicAnimations[topicAnimationIndex].videoDownloadState;
                    if (videoState == DownloadState.TryAgain || videoState == DownloadState.Error || videoState == DownloadState.FileNotFound)
                    {
                        break;
                    }
                    Debug.Log("Video wait " + topicAnimationIndex);
                    yield return new WaitForSeconds(0.1f);
                }

                // The index moves on only when both states are final; otherwise the next iteration
                // starts DownloadVideoAsync for the same topic again.
                if ((topicAnimationsData.topicAnimations[topicAnimationIndex].videoDownloadState == DownloadState.Downloaded || topicAnimationsData.topicAnimations[topicAnimationIndex].videoDownloadState == DownloadState.FileNotFound) &&
                    (topicAnimationsData.topicAnimations[topicAnimationIndex].subtitleDownloadState == DownloadState.Downloaded || topicAnimationsData.topicAnimations[topicAnimationIndex].subtitleDownloadState == DownloadState.FileNotFound))
                {
                    topicAnimationIndex++;
                }
            }

            // Verify the downloaded files.
            bool bAllOK = true;
            float startTime = Time.realtimeSinceStartup;
            int numberChecked = 0;

            for (int topicIndex = 0; topicIndex < GameDataJSON_Data.data.quiz.topic.Count; topicIndex++)
            {
                TopicAnimation topic = topicAnimationsData.topicAnimations[topicIndex];

                // A FileNotFound video, or a topic with no media, skips the whole topic, including
                // its subtitle and MD5 checks.
                if (topic.videoDownloadState == DownloadState.FileNotFound || topic.localMedia.Length == 0)
                {
                    continue;
                }

                // The first topic whose video is not Downloaded fails the pass and stops checking
                // the remaining topics.
                if (topic.videoDownloadState != DownloadState.Downloaded)
                {
                    bAllOK = false;
                    break;
                }

                if (topic.subtitleDownloadState == DownloadState.FileNotFound)
                {
                    continue;
                }

                if (topic.subtitleDownloadState != DownloadState.Downloaded)
                {
                    bAllOK = false;
                    break;
                }

                // Only part 0's video is hashed here; other parts rely on their download outcome.
                if (topic.localMedia[0].Video_md5 != null && topic.localMedia[0].Video_md5 != string.Empty)
                {
                    numberChecked++;
                    string localPath = TopicAnimation.GetFullPathFromFilename(topic.localFilenames[0]);
                    string localMD5 = CalculateMD5(localPath);
                    if (localMD5 != topic.localMedia[0].Video_md5)
                    {
                        Debug.LogError("MD5 failed for " + localPath + " wanted " + topic.localMedia[0].Video_md5 + " got " + localMD5);
                        // Error makes NeedToDownloadVideo true, so the next pass fetches this
                        // topic again.
                        topic.videoDownloadState = DownloadState.Error;
                        LastError = "The video file did not download correctly (MD5 failure)";
                        bAllOK = false;
                    }
                }

                if (topic.localMedia[0].subtitles_url_md5 != null && topic.localMedia[0].subtitles_url_md5 != string.Empty && errorLoops < 5 && CheckSubtitleMD5(topic) == false)
                {
                    topic.subtitleDownloadState = DownloadState.Error;
                    LastError = "The subtitle file did not download correctly (MD5 failure)";
                    bAllOK = false;
                }
            }

            // Refreshes the totals once per pass so the final progress reflects any states changed
            // above.
            CalcDownloadedAmounts();

            float endTime = Time.realtimeSinceStartup;
            Debug.LogWarning(" Checked " + numberChecked + " MD5s in " + (endTime - startTime) + " seconds");

            if (bAllOK)
            {
                break;
            }

            errorLoops++;
        }

        // Waits one frame, then clears the flag that DownloadVideos and AreAllDownloaded check.
        yield return null;
        coroutineRunning = false;
    }

    /// <summary>
    /// Stops only the top-level coroutine held in downloadCoroutine; the topic and part coroutines
    /// were started separately.
    /// </summary>
    void OnDisable()
    {
        if (downloadCoroutine != null)
        {
            StopCoroutine(downloadCoroutine);
            Debug.LogWarning("private void OnDisable() causing Exit of DownloadVideosAsync()");
        }
    }

    /// <summary>
    /// The constructor starts the download, so the object is not kept.
    /// </summary>
    public void SubtitlesDownload(int topicIndex)
    {
        new SubtitleDownload(topicIndex, topicAnimationsData);
    }

    /// <summary>
    /// Maps the outcome to the topic's subtitle state: timeouts and other failures give Error, a
    /// 404 gives FileNotFound, and any other finished response is written as text for the tagged
    /// part and gives Downloaded.
    /// </summary>
    public void VideoSubtitlesDownloaded(HTTPRequest request, HTTPResponse response)
    {
        DownloadVideoData tag = request.Tag as DownloadVideoData;

        switch (request.State)
        {
            case HTTPRequestStates.ConnectionTimedOut:
            case HTTPRequestStates.TimedOut:
                if (tag != null)
                {
                    topicAnimationsData.topicAnimations[tag.topicAnimationIndex].subtitleDownloadState = DownloadState.Error;
                }
                LastError = translate.instance.ConvertString("The connecton timed out. You may have a poor quality internet connection.") + " " + translate.instance.ConvertString("Please try again.");
                break;

            default:
                if (request.Exception != null)
                {
                    LastError = request.Exception.Message;
                }
                else
                {
                    LastError = translate.instance.ConvertString("An Error occured") + " (" + request.State.ToString() + ")";
                }
                LastError += translate.instance.ConvertString("Please check your internet connection and try again.");
                topicAnimationsData.topicAnimations[tag.topicAnimationIndex].subtitleDownloadState = DownloadState.Error;
                break;

            case HTTPRequestStates.Finished:
                if (response.StatusCode == 404)
                {
                    topicAnimationsData.topicAnimations[tag.topicAnimationIndex].subtitleDownloadState = DownloadState.FileNotFound;
                }
                else
                {
                    // CreateText overwrites any existing file for this part.
                    using (StreamWriter writer = File.CreateText(topicAnimationsData.topicAnimations[tag.topicAnimationIndex].LocalFullPathSubtitles(tag.countName)))
                    {
                        try
                        {
                            // Replace right single quotation marks (0x92) with apostrophes.
                            for (int i = 0; i < response.Data.Length; i++)
                            {
                                if (response.Data[i] == 146)
                                {
                                    response.Data[i] = 39;
                                }
                            }
                        }
                        catch
                        {
                            Debug.LogError("Something went wrong checking: " + response.DataAsText);
                        }

                        writer.Write(response.DataAsText);
                    }
                    topicAnimationsData.topicAnimations[tag.topicAnimationIndex].subtitleDownloadState = DownloadState.Downloaded;
                }
                break;
        }
    }

    /// <summary>
    /// The constructor starts the download, so the object is not kept.
    /// </summary>
    public void VideosDownload(int topicIndex)
    {
        new VideoDownload(topicIndex, topicAnimationsData);
    }

    /// <summary>
    /// Stores the fraction for the tagged part. Example: 5,242,880 of 20,971,520 bytes gives 0.25;
    /// a zero downloadLength gives a non-finite fraction.
    /// </summary>
    public void VideoPartDownloadedProgress(HTTPRequest originalRequest, long downloaded, long downloadLength)
    {
        DownloadVideoData tag = originalRequest.Tag as DownloadVideoData;
        float progress = (float)downloaded / downloadLength;

        topicAnimationsData.topicAnimations[tag.topicAnimationIndex].progress[tag.countName] = progress;
        // Byte counts are per topic, so each new part overwrites them with its own figures.
        topicAnimationsData.topicAnimations[tag.topicAnimationIndex].downloadedBytes = downloaded;
        topicAnimationsData.topicAnimations[tag.topicAnimationIndex].downloadedLength = downloadLength;

        CalcDownloadedAmounts();
    }

    /// <summary>
    /// A topic's size is its server part 0 length when it has a video, else its stored
    /// downloadedLength. FileNotFound topics are left out of the total; Downloaded topics add their
    /// full size, and Error, TryAgain and Uninitialised topics add nothing. Example: 100 MB
    /// Downloaded plus 50 MB Downloading at 10 MB gives 110 of 150 MB.
    /// </summary>
    void CalcDownloadedAmounts()
    {
        downloadedAmount = 0;
        downloadLength = 0;
        for (int topicAnimationIndex = 0; topicAnimationIndex < GameDataJSON_Data.data.quiz.topic.Count; topicAnimationIndex++)
        {
            long topic_download_size = 0;
            if (topicAnimationsData.topicAnimations[topicAnimationIndex].HasLocalVideo())
            {
                topic_download_size = GameDataJSON_Data.data.quiz.topic[topicAnimationIndex].mediaAssets[0].Video_url_length;
            }
            else
            {
                topic_download_size = topicAnimationsData.topicAnimations[topicAnimationIndex].downloadedLength;
            }
            if (topicAnimationsData.topicAnimations[topicAnimationIndex].videoDownloadState != DownloadState.FileNotFound)
            {
                // QC-652 : Wrong Video Total size displayed to user.
                downloadLength += topic_download_size;
            }

            if (topicAnimationsData.topicAnimations[topicAnimationIndex].videoDownloadState == DownloadState.Downloaded)
            {
                downloadedAmount += topic_download_size;
            }
            else if (topicAnimationsData.topicAnimations[topicAnimationIndex].videoDownloadState != DownloadState.Error && topicAnimationsData.topicAnimations[topicAnimationIndex].videoDownloadState != DownloadState.TryAgain && topicAnimationsData.topicAnimations[topicAnimationIndex].videoDownloadState != DownloadState.Uninitialised)
            {
                downloadedAmount += topicAnimationsData.topicAnimations[topicAnimationIndex].downloadedBytes;
            }
        }
    }

    /// <summary>
    /// Example: 110 of 150 MB gives about 0.733; a zero total gives 0.
    /// </summary>
    public float GetDownloadProgress()
    {
        CalcDownloadedAmounts();
        if (downloadLength > 0)
        {
            return downloadedAmount / (float)downloadLength;
        }

        return 0;
    }

    /// <summary>
    /// When WiFi is missing, the setter keeps the previous message and shows the WiFi dialogue
    /// instead; the += uses elsewhere read the old text and pass through this same rule.
    /// </summary>
    public string LastError {
        get {
            return lastError;
        }
        private set {
            if (FailedWIFI() == false) {
                lastError = value;
            }
            else {
                SetWifiError();
            }
        }
    }

    string lastError;

    /// <summary>
    /// BestHTTP calls this for each batch of streamed fragments (Processing) and again at the end
    /// (Finished); timeouts and other states mark the topic Error.
    /// </summary>
    public void VideoPartDownloaded(HTTPRequest req, HTTPResponse resp)
    {
        DownloadVideoData tag = null;
        if (req == null) {
            Debug.Log("VideoPartDownloaded, req==null");
            return;
        }
        tag = req.Tag as DownloadVideoData;


        switch (req.State)
        {
            case HTTPRequestStates.ConnectionTimedOut:
            case HTTPRequestStates.TimedOut:
                if (tag != null) 
                {
                    topicAnimationsData.topicAnimations[tag.topicAnimationIndex].videoDownloadState = DownloadState.Error;
                }
                LastError = translate.instance.ConvertString("The connecton timed out. You may have a poor quality internet connection.") + " " + translate.instance.ConvertString("Please try again.");
                videoCallbackCount++;
                break;
            default:
                // The response status code is added only when a response exists.
                if (req.Exception != null && req.Exception.Message != string.Empty)
                {
                    LastError = req.Exception.Message;
                    if (resp != null) {
                        LastError += " " + translate.instance.ConvertString("(Code: ") + resp.StatusCode + ")";
                    }
                }
                else
                {
                    LastError = translate.instance.ConvertString("An Error occured") + " " + translate.instance.ConvertString("(Code: ") + req.ToString() + ")";
                }
                LastError += translate.instance.ConvertString("Please check your internet connection and try again.");

                Debug.Log(LastError);

                if (tag != null) {
                    topicAnimationsData.topicAnimations[tag.topicAnimationIndex].videoDownloadState = DownloadState.Error;
                }
                    
                videoCallbackCount++;
                break;

            case HTTPRequestStates.Processing:
            case HTTPRequestStates.Finished:
                if (resp != null && !resp.IsSuccess) { 
                    // A 404, or any other error status, marks the topic FileNotFound, not Error, and
                    // its body is not saved as the video, so the part loop in DownloadVideoAsync
                    // moves past it and the final check in DownloadVideosAsync skips the topic
                    // instead of retrying it without end. The next start asks for it again.
                    topicAnimationsData.topicAnimations[tag.topicAnimationIndex].videoDownloadState = DownloadState.FileNotFound;
                }
                else { 
                    // Get the streamed fragments.
                    List<byte[]> fragments = resp.GetStreamedFragments();

                    // Null means no fragments are waiting, and the file is left as it is.
                    if (fragments != null) { 

                        try
                        {
                            // Fragments are appended, so the part file must be empty before the
                            // request starts; DownloadVideoPartAsync deletes the part's
                            // file first for that reason. A leftover file would gain duplicated
                            // bytes and then fail the size or MD5 check.
                            using (FileStream fs = new FileStream(TopicAnimation.GetFullPathFromFilename(topicAnimationsData.topicAnimations[tag.topicAnimationIndex].localFilenames[tag.countName]), FileMode.Append))
                            {
                                foreach (byte[] baseData in fragments)

                                    if (baseData != null)
                                        fs.Write(baseData, 0, baseData.Length);

                                fs.Flush();
                                fs.Close();
                            }
                        }
                        catch (Exception e) {
                            Debug.LogError(e.Message);
                            topicAnimationsData.topicAnimations[tag.topicAnimationIndex].videoDownloadState = DownloadState.Error;

                        }

                    }

                    // This callback runs once per streamed fragment batch as well as at the end;
                    // only when streaming has finished is the part loaded and the topic marked Downloaded.
                    if (resp.IsStreamingFinished)
                    {
                        topicAnimationsData.topicAnimations[tag.topicAnimationIndex].videoDownloadState = DownloadState.Downloaded;
                        videoCallbackCount++;
                        partLoaded = true;
                    }
                }
                break;
        }

    }


    /// <summary>
    /// False while the download coroutine runs. A topic in FileNotFound counts as done, as the
    /// verification loop skips it.
    /// </summary>
    public bool AreAllDownloaded()
    {
        if (coroutineRunning)
        {
            return false;
        }

        // Needs at least as many records as quiz topics.
        for (int count = 0; count < GameDataJSON_Data.data.quiz.topic.Count; count++)
        {
            if (topicAnimationsData.topicAnimations[count].videoDownloadState != DownloadState.Downloaded && topicAnimationsData.topicAnimations[count].videoDownloadState != DownloadState.FileNotFound)
            {
                return false;
            }

            if (topicAnimationsData.topicAnimations[count].subtitleDownloadState != DownloadState.Downloaded && topicAnimationsData.topicAnimations[count].subtitleDownloadState != DownloadState.FileNotFound)
            {
                return false;
            }

        }

        return true;
    }

    /// <summary>
    /// Looks only at video states; a subtitle Error is not reported here.
    /// </summary>
    public bool DownloadError_DownloadingVideos()
    {
        for (int count = 0; count < GameDataJSON_Data.data.quiz.topic.Count; count++)
        {
            if (topicAnimationsData.topicAnimations[count].videoDownloadState == DownloadState.Error)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Moving an Error to Uninitialised releases DownloadVideoAsync's wait on Error, so the same
    /// part is requested again; subtitle errors are left alone.
    /// </summary>
    public void ClearErrors()
    {
        for (int count = 0; count < GameDataJSON_Data.data.quiz.topic.Count; count++)
        {

            if (topicAnimationsData.topicAnimations[count].videoDownloadState == DownloadState.Error)
            {
                topicAnimationsData.topicAnimations[count].videoDownloadState = DownloadState.Uninitialised;
            }

        }

    }



    /// <summary>
    /// Returns the hash as 32 lower-case hex digits, or an empty string on any failure, such as a
    /// missing file.
    /// </summary>
    public string CalculateMD5(string fullFilePath)
    {

        try
        {
            using (var md5 = MD5.Create())
            {
                Debug.Log("Calc MD5 for " + fullFilePath);
                using (var stream = new FileStream(fullFilePath, FileMode.Open, FileAccess.Read))
                {
                    var hash = md5.ComputeHash(stream);
                    // Example: bytes 0xAB and 0x01 become "AB-01" from BitConverter, and then
                    // "ab01".
                    string hashString = BitConverter.ToString(hash).Replace("-", String.Empty).ToLower();
                    stream.Close();
                    return hashString;
                }
            }
        }
        catch
        {
            Debug.Log("CalculateMD5failed for " + fullFilePath);
        }
        return string.Empty;
    }
}
