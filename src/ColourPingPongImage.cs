using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pulses the image between its colour and pulseColour while enabled. The colour it returns to is
/// sampled from the image.
/// </summary>
public class ColourPingPongImage : MonoBehaviour
{
    public Color pulseColour = Color.white;
    public float duration = 0.5f;

    Image image;
    Color baseColour;
    bool stopped = false;

    // Callers may set colours before Awake, on an inactive button, so the image is found on first
    // use.
    Image Image
    {
        get
        {
            if (!image)
            {
                image = GetComponent<Image>();
            }
            return image;
        }
    }

    void Awake()
    {
        ResampleColour();
    }

    public void Initialise()
    {
        ResampleColour();
        stopped = false;
    }

    public void SetImageColor(Color colour)
    {
        Image.color = colour;
    }

    public void ResampleColour()
    {
        baseColour = Image.color;
    }

    public void ForceColor(Color colour)
    {
        SetImageColor(colour);
        ResampleColour();
    }

    /// <summary>
    /// Stopping puts the sampled colour back.
    /// </summary>
    public void StopLerp(bool stop)
    {
        stopped = stop;
        if (stop)
        {
            Image.color = baseColour;
        }
    }

    void Update()
    {
        if (!stopped)
        {
            Image.color = Color.Lerp(baseColour, pulseColour, Mathf.PingPong(Time.time, duration) / duration);
        }
    }
}
