/*
 * Shows one exhibitor entry. SetEntryProgress stores the exhibitor and its session index, starts
 * downloads for the logo and, when a URL is given, the representative image, and copies the saved
 * status for that session into the exhibitor. Update writes the exhibitor's status back into saved
 * data every frame, so the saved array follows changes made elsewhere. Clicks are passed on to the
 * welcome panel.
 */
using UnityEngine;
using UnityEngine.UI;
using RENSANOR;

public class ExhibitorItem : MonoBehaviour
{
    public Image logo;
    public Image representativeImage;

    public TextureFromWeb texture = new TextureFromWeb();
    public TextureFromWeb representativeTexture = new TextureFromWeb();
    public Exhibitor exhibitor { get; private set; }
    public int session { get; set; }

    
    public void SetEntryProgress(Exhibitor exhibitor, int session)
    {
        this.exhibitor = exhibitor;
        this.session = session;

        transform.localScale = Vector3.one;

        DownloadManager.instance.Load(exhibitor.logoURL, DownloadManager.Type.texture, false, LogoLoaded);

        // The status is copied only when the index is inside the saved array. For example, with
        // length 3, session 3 is skipped.
        if (GeneralData.savedData.exhibitorStatus != null && session < GeneralData.savedData.exhibitorStatus.Length) 
            exhibitor.status = GeneralData.savedData.exhibitorStatus[session];

        if (exhibitor.representativeURL != null && exhibitor.representativeURL != string.Empty)
        {
            DownloadManager.instance.Load(exhibitor.representativeURL, DownloadManager.Type.texture, false, RepresentativeLoaded);
        }
    }
    bool RepresentativeLoaded(bool loaded, object obj)
    {
        if (loaded)
        {
            Texture2D tex = obj as Texture2D;
            // The sprite covers the whole texture, with its pivot at the top-left corner and 1
            // pixel per unit.
            if (representativeImage) representativeImage.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 1), 1f);

        }
        // Both download callbacks return true whether or not the load succeeded.
        return true;
    }
    bool LogoLoaded(bool loaded, object obj)
    {
        if (loaded)
        {
            Texture2D tex = obj as Texture2D;

            if (logo) logo.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 1), 1f);
           
        }
        return true;
    }

    public void OnClickExhibitor() {

        GeneralData.Instance.panelContinueWelcome.OnClickExhibitor(this);
    }

    /// <summary>
    /// Relies on SetEntryProgress having set exhibitor first. The same bounds check as in
    /// SetEntryProgress guards the write.
    /// </summary>
    void Update()
    {
        if (GeneralData.savedData.exhibitorStatus != null && session < GeneralData.savedData.exhibitorStatus.Length)
            GeneralData.savedData.exhibitorStatus[session] = exhibitor.status;
    }



}
