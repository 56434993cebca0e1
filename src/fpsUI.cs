/*
 * Debug frame-rate counter, shown only when ShowDebugButton is set. It averages timeScale divided
 * by deltaTime over updateInterval seconds, then writes the result and colours it by threshold.
 */
using TMPro;
using UnityEngine;

public class fpsUI : MonoBehaviour
{ 
    public TextMeshProUGUI fpsCounterText;
    public float updateInterval = 0.5F;

    float accum = 0;
    int frames = 0;
    /// <summary>
    /// Starts at 0, so the first counted frame displays a value straight away.
    /// </summary>
    float timeleft;

    void Start()
    {
        // Visibility is decided once at Start, while Update checks the flag again on every frame.
        if (GeneralData.ShowDebugButton == false)
        {
            fpsCounterText.gameObject.SetActive(false);
        }
        else
        {
            fpsCounterText.gameObject.SetActive(true);
        }
    }

    void Update()
    {
        if (GeneralData.ShowDebugButton == true)
        {
            timeleft -= Time.deltaTime;
            // A deltaTime of 0.02 at normal speed adds 50. A timeScale of 0 makes the sample 0, so
            // a paused game shows 0 FPS.
            accum += Time.timeScale / Time.deltaTime;
            ++frames;

            // interval ended - update GUI text and start new interval
            if (timeleft <= 0.0)
            {
                // display two fractional digits (f2 format)
                float fps = accum / frames;
                fpsCounterText.text = System.String.Format("{0:F2} FPS", fps);

                // Below 10 shows red, below 30 shows yellow, and anything else shows green.
                if (fps < 10)
                    fpsCounterText.color = Color.red;
                else
                    if (fps < 30)
                    fpsCounterText.color = Color.yellow;
                else
                    fpsCounterText.color = Color.green;
                timeleft = updateInterval;
                accum = 0.0F;
                frames = 0;
            }
        }
    }
}
