using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The header bar: score, branding logo and logout button.
/// </summary>
public class PanelHeader : MonoBehaviour
{
    public GameObject score;
    public GameObject logoutButton;
    public Image logo;

    /// <summary>
    /// TextureFromWeb.OnCompleted for the small branding logo: shows it once it has loaded.
    /// </summary>
    public void BrandingLoaded(bool bOk, Texture2D tex)
    {
        if (bOk)
        {
            logo.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 1), 1f);
        }
    }

    public void TurnOnLogoutButton(bool on)
    {
        logoutButton.SetActive(on);
    }
}
