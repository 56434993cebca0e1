/*
 * Pulses a row of images while ServerDataSender reports that it is sending, and fades them out
 * when sending stops. Each Update calls SendData on the ServerDataSender on the same object. It
 * then keeps the effect on while isSendingData is true and otherwise asks for a fade-down. Awake
 * keeps only the first instance and destroys later ones.
 */
using UnityEngine;
using UnityEngine.UI;

public class silentSave : MonoBehaviour
{
    public static silentSave Instance { get; private set; }

    public float intervalGap = -0.1f;
    public float duration = 0.5f;

    public Image[] images;
    public bool fadeDownEffect;
    public bool effectActive;
    public float timeOffset;
    public float fadeDownTime = 1.0f;
    float fadeDownStartTime;

    Color destination = new Color(1, 1, 1, 0);
    ServerDataSender sds;

    void Start()
    {
        // Images stay fully transparent until the effect runs.
        foreach (Image im in images)
        {
            Color c = im.color;
            c.a = 0;
            im.color = c;
        }
        sds = GetComponent<ServerDataSender>();
    }

    private void Awake()
    {
        if (Instance != null)
        {
            DestroyImmediate(gameObject);
            return;
        }

        Instance = this;
    }
    void _stopEffect()
    {

        if (!effectActive)
        {
            return;
        }
        if (fadeDownEffect)
        {
            return;
        }
        fadeDownEffect = true;
        fadeDownStartTime = Time.time;


    }
    static void StopEffect()
    {
        if (Instance != null)
        {
            Instance._stopEffect();
        }
    }
    void Update()
    {
        if (effectActive)
        {

            bool continueFadeDown = true;
            if (fadeDownEffect)
            {
                continueFadeDown = false;
            }

            for (int count = 0; count < images.Length; count++)
            {
                // PingPong over duration gives a 0-to-1-to-0 wave: with duration 0.5 and 0.25 s
                // elapsed it yields 0.5, which inverts to 0.5. Each image is shifted by count
                // times intervalGap, so with -0.1 each image runs 0.1 s behind the previous one.
                float time = Mathf.PingPong(((Time.time - timeOffset) + (count * intervalGap)), duration) / duration;
                time = 1 - time;
                if (fadeDownEffect)
                {
                    if (fadeDownStartTime == 0)
                    {
                        fadeDownStartTime = Time.time;
                    }
                    float timeSinceTransition = Time.time - fadeDownStartTime;
                    // The fade scale drops from 1 to 0 over fadeDownTime; halfway through, each
                    // pulse value is halved.
                    float lerpVal = (fadeDownTime - timeSinceTransition) / fadeDownTime;
                    lerpVal = Mathf.Clamp01(lerpVal);
                    time = Mathf.Lerp(0, time, lerpVal);
                    if (time != 0)
                    {
                        continueFadeDown = true;
                    }
                }
                images[count].color = Color.Lerp(destination, Color.white, time);
            }
            // The effect ends only once every image has reached zero during a fade-down.
            if (!continueFadeDown)
            {
                fadeDownEffect = false;
                effectActive = false;
                fadeDownStartTime = 0;
            }

        }
        sds.SendData();
        if (ServerDataSender.isSendingData)
        {
            Instance.effectActive = true;
            fadeDownEffect = false;
        }
        else
        {
            StopEffect();
        }
    }
}
