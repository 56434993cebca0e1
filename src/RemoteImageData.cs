/*
 * Loads one image as a texture from a URL, first looking for a copy in a local folder named after
 * the URL's file name, and otherwise downloading it and saving the downloaded bytes there.
 * LoadTexture is a coroutine the caller must run. It moves status from Loading to Loaded or Error
 * and reports the outcome through the optional callback.
 */
using System;
using System.Collections;
using UnityEngine;

public class RemoteImageData
{
    public string url; // original http address
    public string localFilename; // where we store it locally
    public RemoteImageDataStatus status;
    public Texture2D texture;

    public RemoteImageData(string httpAddress)
    {
        url = httpAddress;
    }

    public delegate void OnCompleted(bool bOk, Texture2D tex);

    public IEnumerator LoadTexture(OnCompleted completed = null)
    {
        status = RemoteImageDataStatus.Loading;

        // With no URL, the callback gets true and whatever texture is already held (null if none
        // was made), and status stays Loading.
        if(url == null || url == String.Empty)
        {
            if (completed != null)
                completed(true, texture);
            yield break;
        }
        // The 16 by 16 DXT1 texture is only a placeholder; LoadImage and LoadImageIntoTexture
        // resize it to the decoded image.
        texture = new Texture2D(16, 16, TextureFormat.DXT1, false);
        
        // see if we've got a copy on the card
        {
            // Only the last path segment names the cache file, so URLs ending in /a/cat.png and
            // /b/cat.png map to the same local file.
            string just_url = System.IO.Path.GetFileName(url);
            string localName = GeneralData.GetFullPath() + "/" + just_url;

            if (System.IO.File.Exists(localName))
            {
                byte[] bytes = System.IO.File.ReadAllBytes(localName);
                texture.LoadImage(bytes);
                // On this path the callback runs before status becomes Loaded.
                if (completed != null)
                    completed(true, texture);
                this.status = RemoteImageDataStatus.Loaded;
                yield break;
            }
        }

        WWW www = new WWW(url);
        yield return www;
        // A failed download is neither cached nor reported as a success.
        if (!string.IsNullOrEmpty(www.error))
        {
            status = RemoteImageDataStatus.Error;
            if (completed != null)
                completed(false, texture);
            yield break;
        }
        www.LoadImageIntoTexture(texture);
        // The cache is written only after a successful download and uses the same name as the
        // lookup above, so later calls for this URL take the local branch.
        System.IO.File.WriteAllBytes(GeneralData.GetFullPath() + "/" + System.IO.Path.GetFileName(url), www.bytes);
        status = RemoteImageDataStatus.Loaded;
        if (completed != null)
            completed(true, texture);
    }

}
