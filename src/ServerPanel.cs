/*
 * Drives a loading panel that appears while the app is logged in and busy. Show or Message
 * activate the updating object after delayBeforeVisible through the ShowUpdate coroutine. Each
 * Update then eases the background alpha and the text and progress colours toward their targets,
 * advances the splash timer and adds animated dots to the message. Hide only sets a flag: Update
 * acts on it once the splash timer reaches 1, and UpdatingOff then keeps the panel up until
 * minimumVisibleTime has passed before deactivating it. When GeneralData.LoggedIn is false the
 * panel is turned off every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

public class ServerPanel : MonoBehaviour
{
    public float splashTime = 5.0f;
    /// <summary>
    /// Progress of the splash animation from 0 to 1; a pending hide completes only at 1, so setting
    /// it to 1 lets a hide finish on the next Update.
    /// </summary>
    private float splashTimer = 1;
    private float splashInitialScale = 0.8f;


    public GameObject updating;

    public simpleServerError errorScreen;

	public Image splash;
    public TextMeshProUGUI resellerMessage;

    public LayoutElement messageParent;
    public TextMeshProUGUI message;
    public GameObject signInPanel;
    public GameObject progress;
    public Image progressBar;
    public TextMeshProUGUI progressText;
    public Image background;
    public CanvasGroup backgroundCanvas;

    private float dotTime = 0;
    private string originalText;
    
    public float minimumVisibleTime = 1.0f;
    public float delayBeforeVisible = 0.0f;

    private float visibleStartTime = 0;
    
    bool hide = false;

    bool show = false;
    Coroutine showUpdate;

    private bool doScale;
    
    /// <summary>
    /// Colours that Update eases toward: OnEnable takes the current colours, and SetImage replaces
    /// them with the inverse of the background colour.
    /// </summary>
    private Color messageTarget;
    private Color progressBarTarget;
    private Color progressTextTarget;
    private float brandingAlpha;

    /// <summary>
    /// A new show starts only when updating exists and is inactive, so repeated Message calls don't
    /// restart the delay; OnEnable resets state first. Clearing hide cancels a hide that hasn't
    /// finished yet.
    /// </summary>
    public void Show()
    {
        if (updating && !updating.gameObject.activeSelf)
        {
            OnEnable();
            showUpdate = StartCoroutine(ShowUpdate());
        }
        hide = false;
    }
    public void Hide(bool immediate = false)
    {
        if (immediate)
            splashTimer = 1;

        if (progress)
            progress.SetActive(false);

        hide = true;
        // Clearing the text makes Update blank the message and stop the dots; HideWithMessage
        // skips this, so the last message stays until the panel goes.
        originalText = string.Empty;
	}

    public void HideWithMessage(bool immediate = false)
    {
        if (immediate)
            splashTimer = 1;

        if (progress) 
            progress.SetActive(false);

        hide = true;
    }

    public IEnumerator ShowUpdate()
    {
        show = true;
        yield return new WaitForSeconds(delayBeforeVisible);
        visibleStartTime = Time.time;
        updating.gameObject.SetActive(show);
        yield return null;

    }

    public void UpdatingOff()
    {
        hide = false;
        if (showUpdate != null)
            StopCoroutine(showUpdate);
        StartCoroutine(UpdatingDisable());
    }

    private IEnumerator UpdatingDisable()
    {
        show = false;

        if (updating && updating.gameObject.activeSelf)
        {
            // Example: visible at 10.0, minimumVisibleTime 1.0 and now 10.3 gives 0.7 s of
            // waiting; a zero or negative result deactivates at once.
            float timeLeft = (visibleStartTime + minimumVisibleTime) - Time.time;

            if (timeLeft > 0)
                yield return new WaitForSeconds(timeLeft);

            updating.gameObject.SetActive(false);
        }
        yield return null;
    }

    /// <summary>
    /// Public because Show calls it to reset the panel. The background canvas gets alpha 0 before
    /// any SetImage call and full alpha after one.
    /// </summary>
    public void OnEnable()
    {
        splashTimer = 0.0f;
        dotTime = 0.0f;

        if (updating)
            updating.gameObject.SetActive(false);

        if (errorScreen)
            errorScreen.gameObject.SetActive(false);
        
        if (progress)
        {
            progress.SetActive(false);

            if (progressBar)
                progressBarTarget = progressBar.color;

            if (progressText)
                progressTextTarget = progressText.color;
        }

        if (backgroundCanvas)
            backgroundCanvas.alpha = brandingAlpha;

        if (message)
            messageTarget = message.color;

    }

    public void SetImage(Texture2D texture, GameDataJSON data)
    {
        doScale = false;

        splashTimer = 0;

        splash.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width,  texture.height), new Vector2(0, 1), 1.0f);

        if (doScale)
        {
            // needs to be scaled to fit what ever size currently is
            splash.transform.localScale = Vector3.one * splashInitialScale;
        }
        else
        {
            splash.transform.localScale = Vector3.one;
        }


        Branding2 branding = data.GetBranding();

        if (branding != null)
        {
            // Customer branding sets the launch message and both colours; reseller branding clears
            // the message and sets only the colours that are present.
            if (data.BrandingUseCustomer())
            {
                resellerMessage.text = branding.customer.message.app_launch;
                resellerMessage.color = GeneralData.StringToColor(branding.customer.color.foreground);
                background.color = GeneralData.StringToColor(branding.customer.color.background);
            }
            else
            {
                if (branding.reseller.color.foreground != null)
                    resellerMessage.color = GeneralData.StringToColor(branding.reseller.color.foreground);

                resellerMessage.text = string.Empty;
                if (branding.reseller.color.background != null)
                    background.color = GeneralData.StringToColor(branding.reseller.color.background);
            }
        }
        

        brandingAlpha = 1.0f;

        messageTarget = GeneralData.InverseColor(background.color);
        progressBarTarget = messageTarget;
        progressTextTarget = messageTarget;
    }
    
	// Update is called once per frame
	public void Update()
    {
        if (!GeneralData.LoggedIn)
        {
            UpdatingOff();
            return;
        }
        if (updating && updating.gameObject.activeSelf)
        {
            if (backgroundCanvas)
                backgroundCanvas.alpha = Mathf.LerpAngle(backgroundCanvas.alpha, brandingAlpha, Time.deltaTime);

            // fade the progress items in
            message.color = Color.Lerp(message.color, messageTarget, Time.deltaTime);
            if (progress)
            {
                // Lerp by Time.deltaTime closes that fraction of the remaining gap each frame,
                // about 1.7% at 60 fps, so colours approach their targets gradually.
                progressBar.color = Color.Lerp(progressBar.color, progressBarTarget, Time.deltaTime);
                progressText.color = Color.Lerp(progressText.color, progressTextTarget, Time.deltaTime);
            }

            // scale in the splash
            if (splash)
            {
                // With splashTime 5 the timer climbs 0.2 per second and reaches 1 after five
                // seconds; the clamp holds it there.
                splashTimer += Time.deltaTime / splashTime;

                splashTimer = Mathf.Clamp(splashTimer, 0, 1.0f);

                float scaleScalar = 1;

                if (doScale)
                scaleScalar = Mathf.Lerp(splashInitialScale, 1.0f, splashTimer);

                splash.transform.localScale = Vector3.one * scaleScalar;

                // splash is visible, disable the entire thing
                if (hide && splashTimer >= 1.0f)
                { 
                    UpdatingOff();
                }
            } else if (hide)
            {
                // Without a splash there is nothing to wait for, so a hide takes effect at once.
                UpdatingOff();
            }


            // Message sets Bottom alignment with a width of 1000; the first Update afterwards sets
            // the parent to the text's measured width and switches to BottomLeft, so this runs
            // once per new message.
            if (message.alignment == TextAlignmentOptions.Bottom)
            {
                // Fix for the layout not working properly.
                messageParent.minWidth = message.preferredWidth;
                messageParent.preferredWidth = message.preferredWidth;

                // only need to do the above for a bottom aligned messages
                message.alignment = TextAlignmentOptions.BottomLeft;
            }

            // Rebuilding from originalText each frame stops the dots piling up.
            message.text = originalText;
            if ( message.text != null && message.text != string.Empty)
            {
                dotTime += Time.deltaTime * 2;
                // dotTime gains 2 per second, and the modulo gives 0 to 2 extra dots after the
                // fixed one, so 1 to 3 dots cycle; dotTime 1.3 gives ceil 2, which makes three
                // dots.
                int dots = Mathf.CeilToInt(dotTime) % 3;

                message.text += ".";
                for (int count = 0; count < dots; count++)
                {
                    message.text += ".";
                }
            }
        } else
        {
            if (hide)
                UpdatingOff();
        }
    }
    /// <summary>
    /// Each call re-runs Show; only new non-null text resets the layout, so repeating the same text
    /// leaves the dot animation running.
    /// </summary>
    public void Message(string pushText)
    {
        Show();
        if (null!= pushText && pushText != originalText)
        {
            originalText = pushText;

            message.text = originalText + "...";
            message.alignment = TextAlignmentOptions.Bottom;
            // Fix for the layout not working properly.
            messageParent.minWidth = 1000;
            messageParent.preferredWidth = 1000;

            pushText = null;
        }
    }
    public bool ErrorOn()
    {
        return errorScreen.gameObject.activeSelf;
    }


}
