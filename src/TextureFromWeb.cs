/*
 * Loads an image for a URL, using a copy cached under GeneralData.GetFullPath() by file name if
 * one exists. Otherwise it downloads the image with BestHTTP and writes it to that cache path. The
 * caller gets the result through the OnCompleted callback, straight away for a cached file or an
 * empty URL, or when the request ends. IsTextureLoaded reports the loaded flag, which LoadTexture
 * clears and a successful read or download sets.
 */
using System;
using System.IO;
using BestHTTP;
using UnityEngine;
using UnityEngine.UI;

public class TextureFromWeb
{
    public Texture2D texture;

    public Sprite sprite;

    private bool loaded = false;

    private OnCompleted completed;

    /// <summary>
    /// bOk is true for a cached file, an empty URL or a successful download, and false for any
    /// failed request state.
    /// </summary>
    public delegate void OnCompleted(bool bOk, Texture2D tex);

    public bool IsTextureLoaded()
    {
        return this.loaded;
    }

    public void LoadTexture(string url, OnCompleted completed = null)
    {
        this.completed = completed;
        this.loaded = false;
        // An empty or null URL reports success with whatever texture the object already holds,
        // which is null if nothing was loaded before.
        if (url == null || url == string.Empty)
        {
            if (completed != null)
            {
                completed(true, this.texture);
            }
        }
        else
        {
            // Creates a small placeholder; LoadImage later replaces its size and format with those
            // of the decoded image.
            this.texture = new Texture2D(16, 16, TextureFormat.DXT1, false);
            string fileName = Path.GetFileName(url);
            this.texture.name = fileName;
            this.texture.name = this.texture.name.Replace(".png", string.Empty);
            // The cache is keyed on the file name alone, so two URLs ending in the same file name
            // share one cached file.
            string path = GeneralData.GetFullPath() + "/" + fileName;
            if (File.Exists(path))
            {
                byte[] data = File.ReadAllBytes(path);
                this.texture.LoadImage(data);
                this.loaded = true;
                if (completed != null)
                {
                    completed(true, this.texture);
                }
            }
            else
            {
                // The texture and callback of this call travel with the request, so a later call
                // does not take this download's place.
                Texture2D texture = this.texture;
                HTTPRequest imageRequest = new HTTPRequest(new Uri(url), (request, response) => ImageDownloaded(request, response, texture, completed));
                // The cache path travels on the request as its Tag and is read back in
                // ImageDownloaded.
                imageRequest.Tag = path;
                imageRequest.Send();
            }
        }
    }

    private void ImageDownloaded(HTTPRequest request, HTTPResponse response, Texture2D texture, OnCompleted completed)
    {
        bool loaded = false;
        switch(request.State)
        {
            case HTTPRequestStates.Finished:
                if(response.IsSuccess)
                {
                    // Writes the downloaded bytes to the cache before decoding them, so the next
                    // LoadTexture for this file name reads from disk.
                    File.WriteAllBytes(request.Tag as string, response.Data);
                    this.loaded = loaded = true;
                    texture.LoadImage(response.Data);
                }
                else
                {
                    Debug.LogWarning(string.Format("Request finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}", response.StatusCode, response.Message, response.DataAsText));
                }
                break;
            
            case HTTPRequestStates.Error:
                Debug.LogError("ImageDownloaded Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                break;
            
            case HTTPRequestStates.Aborted:
                Debug.LogWarning("Request Aborted!");
                break;
            
            case HTTPRequestStates.ConnectionTimedOut:
                Debug.LogError("Connection Timed Out!");
                break;
            
            case HTTPRequestStates.TimedOut:
                Debug.LogError("Processing the request Timed Out!");
                break;
        }
        // Called on every outcome, including errors and timeouts, with loaded false unless the
        // download succeeded.
        if (completed != null)
        {
            completed(loaded, texture);
        }
    }
}
