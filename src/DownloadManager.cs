/*
 * Singleton panel that creates DownloadElement children and drives them. Load creates an element
 * and activates the panel. Update starts readied elements, adds their progress into the server
 * panel's bar and text, and closes the panel once every element is loaded and minimumDisplayTime
 * has passed. Loaded permanent elements are remembered by URL so later loads of them are skipped.
 * Non-permanent ones move to previousElements on disable and are destroyed on the next enable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class DownloadManager : SimplePanel
{
    public static DownloadManager instance;
    public DownloadElement elementPrefab;
    public ProgressElement progressPrefab;
    public Transform progressElementParent;
    /// <summary>
    /// Elements of the current batch, cleared on disable.
    /// </summary>
    private List<DownloadElement> elements = new List<DownloadElement>();
    /// <summary>
    /// Loaded permanent elements, kept so their URLs are not requested again; Update adds to this
    /// list, and Load checks it.
    /// </summary>
    private List<DownloadElement> permanentElements = new List<DownloadElement>();
    /// <summary>
    /// Non-permanent elements from the last batch, destroyed at the start of the next OnEnable.
    /// </summary>
    private List<DownloadElement> previousElements = new List<DownloadElement>();
    private float timer = 0f;
    public float minimumDisplayTime = 1f;

    public enum Type
    {
        texture, video, subtitles
    }

    /// <summary>
    /// Returning false rejects a freshly downloaded file (see DownloadElement).
    /// </summary>
    public delegate bool OnCompleted(bool bOk, object obj);

    void Awake()
    {
        base.Awake();
        if (instance == null)
            instance = this;
        else
            Debug.LogError("DownloadManager can only have one instance");

        // Starts inactive; the first Load activates it, which runs OnEnable.
        gameObject.SetActive(false);
    }

    public void OnEnable()
    {

        GeneralData.Instance.serverPanel.progress.SetActive(false);
        GeneralData.Instance.serverPanel.progressBar.gameObject.SetActive(false);
        foreach (var element in previousElements)
            Destroy(element.gameObject);

        previousElements.Clear();

        // The loading UI is shown only when the batch holds at least one non-permanent element. A
        // batch of only permanent elements goes straight to HandleCloseAnimations.
        if (elements.Count > 0)
        {
            bool bNotPermanentResource = false;
            foreach (var element in elements)
            {
                if (element.permanent) continue;
                bNotPermanentResource = true;
                break;
            }

            if (bNotPermanentResource)
            {
                timer = 0f;
                GeneralData.Instance.serverPanel.progress.SetActive(true);
                GeneralData.Instance.serverPanel.progressBar.gameObject.SetActive(true);
                if (GeneralData.Instance.serverPanel.progressText != null)
                    GeneralData.Instance.serverPanel.progressText.text = "0 / " + elements.Count.ToString();
                GeneralData.Instance.serverPanel.progressBar.fillAmount = 0f;
                GeneralData.Instance.serverPanel.Message("Updating Data");
                return;
            }
        }

        HandleCloseAnimations();
    }

    private void OnDisable()
    {
        foreach (var element in elements)
        {
            if (!element.permanent)
                previousElements.Add(element);
        }
        elements.Clear();
    }

    public void Load(string name, Type type, bool permanent, OnCompleted onCompleted)
    {
        Load(name, null, type, permanent, onCompleted);
    }

    public void Load(string name, object obj, Type type, bool permanent, OnCompleted onCompleted ) 
    {
        // Only permanent URLs that have finished loading are in this list, so a permanent URL that
        // is still downloading is not matched here.
        if (permanent)
        {
            foreach (var element in permanentElements)
            {
                if (element.url == name)
                    return;
            }
        }

        var newElement = Instantiate(elementPrefab);
        elements.Add(newElement);
        newElement.transform.SetParent(transform);
        newElement.Set(name, obj, type, permanent, onCompleted);
        // Update picks up the new element as readied on its next frame and calls Get.
        gameObject.SetActive(true);
    }

    void Update()
    {
        int count = 0;
        DownloadElement.Progress progress = new DownloadElement.Progress() { total = 0f, value = 0f };
        foreach (var element in elements)
        {
            // Elements in error are neither started nor counted as loaded, so the panel stays open
            // until ShowErrorScreen restarts them and they finish.
            switch (element.status)
            {
                case DownloadElement.Status.readied:
                    element.Get();
                    break;
                case DownloadElement.Status.error:
                    break;
                case DownloadElement.Status.loaded:
                    if (element.permanent)
                    {
                        bool alreadyKept = false;
                        foreach (var permanentElement in permanentElements)
                        {
                            if (permanentElement.url == element.url)
                            {
                                alreadyKept = true;
                                break;
                            }
                        }

                        if (!alreadyKept)
                            permanentElements.Add(element);
                    }
                    count++;
                    break;
                default:
                    break;
            }

            var eprogress = element.GetProgress();
            progress.total += eprogress.total;
            progress.value += eprogress.value;
        }

        // Example: elements at 500 of 2,000 bytes and 2,000 of 2,000 bytes add up to 2,500 of
        // 4,000, a fill of 0.625.
        GeneralData.Instance.serverPanel.progressBar.fillAmount = progress.value / progress.total;
        if (GeneralData.Instance.serverPanel.progressText != null)
            GeneralData.Instance.serverPanel.progressText.text = Mathf.FloorToInt(progress.value).ToString() + " / " + Mathf.FloorToInt(progress.total).ToString();

        // A batch that finishes faster than minimumDisplayTime still stays open until the timer
        // reaches it.
        if (count == elements.Count && timer >= minimumDisplayTime)
        {
            HandleCloseAnimations();
        }

        // The timer is reset only where OnEnable shows the loading UI.
        timer += Time.deltaTime;
    }

    /// <summary>
    /// Serves as the error dialogue's callback and restarts every element whose status is error.
    /// </summary>
    public void ShowErrorScreen(bool retry = false)
    {
        foreach (var element in elements)
        {
            switch (element.status)
            {
                case DownloadElement.Status.error:
                    element.Get();
                    break;
                default:
                    break;
            }
        }
    }
}
