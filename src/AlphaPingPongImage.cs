/*
 * Each frame, pulses the alpha of the Image on the same object between minAlpha and fully opaque.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlphaPingPongImage : MonoBehaviour
{
    Image imageToAlphaFade;
    public float duration = 0.25f;
    public float minAlpha = 0.8f;

    private void OnEnable()
    {
        if (!imageToAlphaFade)
        {
            imageToAlphaFade = GetComponent<Image>();
        }
    }

    private void Update()
    {
        // PingPong runs 0 to duration and back over Time.time, and dividing maps it to t in 0..1,
        // so one full fade in and out takes twice duration.
        float t = Mathf.PingPong(Time.time, duration) / duration;
        float alpha = Mathf.Lerp(minAlpha, 1f, t);
        Color color = imageToAlphaFade.color;
        color.a = alpha;
        imageToAlphaFade.color = color;
    }
}
