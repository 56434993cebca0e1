using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The customer's large logo and launch message on the game-over screen.
/// </summary>
public class Branding_GameOver : MonoBehaviour
{
    public Image logo;
    public TextMeshProUGUI message;

    /// <summary>
    /// TextureFromWeb.OnCompleted for the customer's large logo.
    /// </summary>
    public void SetTextureAndText(bool bOk, Texture2D tex)
    {
        if (bOk)
        {
            logo.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 1), 1f);
            message.text = GameDataJSON_Data.data.GetBranding().customer.message.app_launch;
        }
    }
}
