/*
 * Represents one download driven by DownloadManager. Set stores the request and builds a local
 * cache path: the folder from GeneralData.GetFullPath(), then an MD5 hex of the URL's directory,
 * then the file name. GetCoroutine then does one of three things: it reports success at once for
 * an empty URL, rebuilds the result from the cache file, or downloads with UnityWebRequest, writes
 * the bytes to the cache and builds a Texture2D or VideoObject. Status moves from readied to
 * loading to loaded or error, and GetProgress feeds the manager's combined progress bar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public class DownloadElement : MonoBehaviour
{
    public Texture2D texture;

    public DownloadManager.Type type { get; private set; }
    public string url { get; private set; }
    public bool permanent { get; private set; }
    public UnityWebRequest uwr { get; private set; }
    /// <summary>
    /// Starts as the object given to Set and is replaced by the loaded Texture2D or VideoObject.
    /// ProgressElement reads it as a VideoObject to build its label.
    /// </summary>
    public object obj { get; private set; }

    /// <summary>
    /// After a fresh download, a false return value rejects the file.
    /// </summary>
    private DownloadManager.OnCompleted completed;

    private string justFilename;
    private string directoyrmd5;
    private string localName;
    private ProgressElement progressElement;

    /// <summary>
    /// DownloadManager.Update calls Get on readied elements and counts loaded ones. Elements in
    /// error wait for ShowErrorScreen to start them again.
    /// </summary>
    public enum Status
    {
        undefined,readied,
        loading, error,
        loaded
    }

    public Status status = Status.undefined;

    public bool IsLoaded()
    {
        return status == Status.loaded;
    }

    public void Set(string url, object obj, DownloadManager.Type type, bool permanent, DownloadManager.OnCompleted completed = null)
    {
        status = Status.readied;
        this.url = url;
        this.obj = obj;
        this.type = type;
        this.permanent = permanent;
        this.completed = completed;

        justFilename = Path.GetFileName(url);
        using (MD5 md5 = MD5.Create())
        {
            byte[] inputBytes = Encoding.UTF8.GetBytes(Path.GetDirectoryName(url) ?? string.Empty);
            // Only the directory part of the URL is hashed. Two URLs ending in the same file name
            // but with different directories therefore land in different cache folders, each named
            // by 32 hex characters with the dashes removed.
            directoyrmd5 = BitConverter.ToString(md5.ComputeHash(inputBytes)).Replace("-", String.Empty);
        }

        localName = GeneralData.GetFullPath() + "/" + directoyrmd5 + "/" + justFilename;
        name = justFilename;
    }

    /// <summary>
    /// Checks only that the cache file exists, not the status.
    /// </summary>
    public bool Loaded()
    {
        return File.Exists(localName);
    }

    public void Get()
    {
        StartCoroutine(GetCoroutine());
    }

    public class Progress
    {
        public float total;
        public float value;
    }

    public class VideoObject
    {
        public string localFilename;
        public int length;
        public string progressText;
    }

    public IEnumerator GetCoroutine()
    {
        status = Status.loading;

        // A null or empty URL counts as an immediate success, and the callback receives whatever
        // the texture field currently holds.
        if (url == null || url == string.Empty)
        {
            status = Status.loaded;
            completed?.Invoke(true, texture);
        }
        else if (File.Exists(localName))
        {
            // Cache hit, so no request is made. Here the callback's return value is not checked,
            // unlike after a fresh download.
            switch (type)
            {
                case DownloadManager.Type.texture:
                    // LoadImage replaces the 16x16 starting size with the decoded image's own
                    // size; the texture's name drops the ".png" extension.
                    texture = new Texture2D(16, 16, TextureFormat.ARGB32, false) { name = justFilename.Replace(".png", string.Empty) };
                    var bytes = File.ReadAllBytes(localName);
                    texture.LoadImage(bytes);
                    obj = texture;
                    break;
                case DownloadManager.Type.video:
                case DownloadManager.Type.subtitles:
                    // localFilename is relative to the cache root (hash folder plus file name),
                    // and length is the file size in bytes.
                    VideoObject newVid = new VideoObject() { localFilename = directoyrmd5 + "/" + justFilename, length = (int)new System.IO.FileInfo(localName).Length };
                    obj = newVid;
                    break;
            }
            status = Status.loaded;
            if (completed != null)
                completed(true, obj);
        }
        else
        {


            status = Status.loading;
            using (UnityWebRequest uwr = UnityWebRequest.Get(url))
            {
                this.uwr = uwr;

                // The progress row is created only when the manager has a prefab, and it is
                // destroyed only at the end of the success branch below.
                if (DownloadManager.instance.progressPrefab != null)
                {
                    progressElement = Instantiate(DownloadManager.instance.progressPrefab);
                    progressElement.downloadElement = this;
                    progressElement.transform.SetParent(transform);
                }

                yield return uwr.SendWebRequest();

                // A network failure shows a connectivity message. An HTTP failure shows the
                // server's error text, with "Data not found" in front of it for a 404. Both
                // dialogues call back ShowErrorScreen, which runs Get again on every element in
                // error.
                if (uwr.isNetworkError || uwr.isHttpError)
                {
                    string message = String.Empty;

                    if (uwr.isNetworkError)
                    {
                        message = "Please check your internet connection and try again.";
                        GeneralData.Instance.serverPanel.errorScreen.SetupDialogue(message, DownloadManager.instance.ShowErrorScreen);
                    }
                    else
                    {
                        message = uwr.error;
                        if (uwr.responseCode == 404)
                            message = "\nData not found\n" + message;
                        GeneralData.Instance.serverPanel.errorScreen.SetupDialogue(translate.errorOops + message, DownloadManager.instance.ShowErrorScreen);
                    }

                    this.uwr = null;
                    status = Status.error;
                }
                else
                {
                    // Creates the hash folder on first use so that WriteAllBytes has a directory
                    // to write into.
                    if (!Directory.Exists(Path.GetDirectoryName(localName)))
                        Directory.CreateDirectory(Path.GetDirectoryName(localName));


                    switch (type)
                    {
                        case DownloadManager.Type.texture:

                            texture = new Texture2D(16, 16, TextureFormat.ARGB32, false) { name = justFilename.Replace(".png", string.Empty) };
                            texture.LoadImage(uwr.downloadHandler.data);
                            obj = texture;
                            break;
                        case DownloadManager.Type.video:
                        case DownloadManager.Type.subtitles:
                            VideoObject newVid = new VideoObject() { localFilename = directoyrmd5 + "/" + justFilename, length = uwr.downloadHandler.data.Length };
                            obj = newVid;
                            break;
                    }

                    status = Status.loaded;
                    // The file is written before the callback runs. If the callback returns false,
                    // that file is deleted and the status becomes error, so a retry downloads it
                    // again instead of reading a rejected cached copy.
                    File.WriteAllBytes(localName, uwr.downloadHandler.data);
                    if (completed != null && completed(true, obj) == false)
                    {
                        status = Status.error;
                        File.Delete(localName);

                        // The mismatch dialogue is skipped when the server panel already shows an
                        // error.
                        if (!GeneralData.Instance.serverPanel.ErrorOn())
                        {
                            var message = "\n" + translate.instance.ConvertString("Data file mismatch");
                            GeneralData.Instance.serverPanel.errorScreen.SetupDialogue(translate.errorOops + message, DownloadManager.instance.ShowErrorScreen);
                        }

                    }
                    this.uwr = null;

                    if (progressElement != null)
                        Destroy(progressElement.gameObject);
                }
            }
        }
        yield return null;
    }

    /// <summary>
    /// While loading, the total is estimated as downloadedBytes / downloadProgress: 500,000 bytes
    /// at 0.25 gives a total of 2,000,000 and a value of 500,000. Before any progress it reports
    /// downloadProgress out of 1. Loaded returns the last figures unchanged, and every other status
    /// reports 1 out of 0.
    /// </summary>
    public Progress GetProgress()
    {
        switch (status)
        {
            case Status.loaded:
                return progress;
            case Status.loading:
                if (uwr.downloadProgress > 0f)
                {
                    progress.total = (float)uwr.downloadedBytes / uwr.downloadProgress;
                    progress.value = uwr.downloadProgress * progress.total;
                }
                else
                {
                    progress.value = uwr.downloadProgress;
                    progress.total = 1f;
                }
                return progress;
        }
        progress.total = 0f;
        progress.value = 1f;
        return progress;
    }

    /// <summary>
    /// The same instance is reused and handed out on every call, so callers see it change.
    /// </summary>
    private Progress progress = new Progress();
}
