using UnityEngine;

/// <summary>
/// Plays the button sounds.
/// </summary>
public class ButtonAudio : MonoBehaviour
{
    public static ButtonAudio instance;

    public AudioSource audioSource;

    public AudioClip audioNeutral;

    public AudioClip audioCorrect;

    public AudioClip audioWrong;

    void Awake()
    {
        // No uniqueness check: the most recently awakened ButtonAudio becomes the instance.
        instance = this;
    }

    public void Neutral()
    {
        // PlayOneShot lets rapid presses overlap instead of cutting each other off.
        audioSource.PlayOneShot(audioNeutral);
    }

    public void Correct()
    {
        audioSource.PlayOneShot(audioCorrect);
    }

    public void Wrong()
    {
        audioSource.PlayOneShot(audioWrong);
    }
}
