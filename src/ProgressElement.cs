/*
 * Shows one download's progress as a fill amount and a byte-count label by polling the
 * DownloadElement's UnityWebRequest each frame. The total size is estimated once, on the first
 * frame with nonzero progress, as downloadedBytes divided by downloadProgress. Video and subtitle
 * rows put the VideoObject's progressText in front when obj holds one.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ProgressElement : MonoBehaviour
{
    public Image fill;
    public TextMeshProUGUI text;

    public DownloadElement downloadElement { get; set; }
    private int total;

    private void Awake()
    {
        // The false argument keeps the local position, rotation and scale instead of the world
        // placement.
        transform.SetParent(DownloadManager.instance.progressElementParent, false);
        if (fill)
            fill.fillAmount = 0;
        if (text)
            text.text = string.Empty;
    }

    private void Update()
    {
        if (downloadElement != null && downloadElement.uwr != null)
        {
            // For example, 1,000 bytes at 0.1 progress fixes the total at 10,000 for the rest of
            // the download.
            if (total == 0 && downloadElement.uwr.downloadProgress > 0f)
                total = (int)((float)downloadElement.uwr.downloadedBytes / downloadElement.uwr.downloadProgress);

            if (fill)
                fill.fillAmount = downloadElement.uwr.downloadProgress;

            switch (downloadElement.type)
            {
                case DownloadManager.Type.video:
                case DownloadManager.Type.subtitles:
                    {
                        var vidObj = downloadElement.obj as DownloadElement.VideoObject;

                        if (text)
                        {
                            text.text = string.Empty;
                            if (vidObj != null)
                                text.text = vidObj.progressText + " - ";

                            if (total != 0)
                                text.text += downloadElement.uwr.downloadedBytes.ToString() + " / " + total.ToString();
                        }
                    }
                    break;
                default:
                    if (text && total != 0)
                        text.text = downloadElement.uwr.downloadedBytes.ToString() + " / " + total.ToString();
                    break;
            }
        }
    }
}
