using UnityEngine;

/// <summary>
/// A panel that opens its motions when enabled and, when its button is pressed, closes them and
/// hands on to nextObject. IntroPanel does the same and also knows return and sales panels.
/// </summary>
public class PlaceholderPanel : MonoBehaviour
{
    public GameObject nextObject = null;

    protected EMOpenCloseMotion[] ocmList = new EMOpenCloseMotion[] { };

    protected void Awake()
    {
        // Inactive children too. The panel drives opening itself and keeps the objects active after
        // they close.
        ocmList = GetComponentsInChildren<EMOpenCloseMotion>(true);
        foreach (EMOpenCloseMotion ocm in ocmList)
        {
            ocm.OpenAtStart = false;
            ocm.disableAfterClose = false;
        }
    }

    protected void OnEnable()
    {
        foreach (EMOpenCloseMotion ocm in ocmList)
        {
            if (ocm.triggeredAnimation)
                continue;
            ocm.Open(true);
        }
    }

    public void PanelButtonPressed()
    {
        HandleCloseAnimations();
    }

    public void PanelButtonPressedWithAudio()
    {
        ButtonAudio.instance.Neutral();
        PanelButtonPressed();
    }

    /// <summary>
    /// Motions close at once, so the next panel takes over straight away.
    /// </summary>
    protected void HandleCloseAnimations()
    {
        foreach (EMOpenCloseMotion ocm in ocmList)
        {
            if (ocm.triggeredAnimation)
                continue;
            ocm.Close(true);
        }
        if (nextObject)
        {
            nextObject.SetActive(true);
        }
        gameObject.SetActive(false);
    }
}
