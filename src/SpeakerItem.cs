/*
 * Fills a row with one speaker's name, company and optional company link, parents it under the
 * given transform and leaves it inactive. A non-empty imageURL starts a texture download through
 * DownloadManager, and ImageLoaded turns the result into the row's sprite; OnClickCompany opens
 * the company URL.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SpeakerItem : MonoBehaviour {
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI companyText;
    public TextMeshProUGUI companyURL;

    public Image image;

    public Transform myParent;

    public const double timeLeeway = 15.0;

    public DataWeekSpeaker speaker;
    public TextureFromWeb texture = new TextureFromWeb();

    public void AddSpeaker(DataWeekSpeaker speaker, Transform parent)
    {
        this.speaker = speaker;
        this.myParent = parent;

        transform.SetParent(parent);
        gameObject.SetActive(false);

        nameText.text = speaker.name;
        companyText.text = speaker.company;

        if (speaker.companyURL != null && speaker.companyURL != string.Empty)
        {
            companyURL.text = speaker.companyURL;
            companyURL.enabled = true;
        } else
        {
            companyURL.enabled = false;
        }

        if (speaker.imageURL != null && speaker.imageURL != string.Empty)
        {
            DownloadManager.instance.Load(speaker.imageURL, DownloadManager.Type.texture, false, ImageLoaded);
        }
    }

    bool ImageLoaded(bool loaded, object obj)
    {
        if (loaded)
        {
            Texture2D texture = obj as Texture2D;

            if ( image )
                image.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0, 1), 1.0f);
        }

        // Returns true whether or not the load succeeded; a failed load leaves the image
        // unchanged.
        return true;
    }

    public void OnClickCompany()
    {
        Application.OpenURL(speaker.companyURL);
    }
}
