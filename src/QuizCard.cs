/*
 * Animates a quiz card flipping open and closed by moving the y part of its local rotation toward
 * a target each frame. Open and Close set the target and queue one-shot callbacks, Update moves
 * the rotation and fires them when it arrives, and the card is deactivated after a close.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class QuizCard : MonoBehaviour
{
    public TextMeshProUGUI question;
    public TextMeshProUGUI explanation;
    public TextMeshProUGUI intruction;
    public TextMeshProUGUI questionHeader;

	public Image timer;
	public TextMeshProUGUI timerScore;

    const float rotateOff = 0.7071f;
	/// <summary>
	/// 0.7071 shows the card's back; 0 shows its face.
	/// </summary>
	float rotateTarget = rotateOff; // This shows the back
    float rotateTime = 0.25f;

	public Action onCloseEnd;
	public Action onOpenEnd;

    public void Initialise()
    {
        // Start Closed and Invisible
        Quaternion r = transform.localRotation;
        r.y = rotateOff;
        transform.localRotation = r;
        rotateTarget = rotateOff;
        gameObject.SetActive(false);

        // Set defaults
		if (timer)
		{
			timer.fillAmount = 1.0f;
		}
    }

	public void SetTimer(float value, int score = 10000)
	{
		if (timer)
		{
			timer.fillAmount = value;
			if (timerScore)
			{
				// The remaining score scales with the timer fill: 10000 at half fill shows 5000.
				timerScore.text = Mathf.FloorToInt(score * value).ToString();
			}
		}
	}

	public void Close(Action onCloseEnd = null)
	{
		this.onCloseEnd += onCloseEnd;

		rotateTarget = rotateOff;
		var y = transform.localRotation.y;

		// When the card is already closed Update does nothing, so the callback is fired here
		// instead.
		if ((y == rotateTarget))
		{
			OnCloseEnd();
		}
	}

	public void Open(Action onOpenEnd = null)
	{
		this.onOpenEnd += onOpenEnd;
		gameObject.SetActive(true);

		rotateTarget = 0;
	}

    void Update()
    {
        float y = transform.localRotation.y;

		if (y != rotateTarget)
		{
			if (y < rotateTarget) // Closing
			{
				// y moves 1/rotateTime (4) per second, so the full 0.7071 swing takes about 0.18
				// seconds.
				y += Time.deltaTime / rotateTime;
				if (y >= rotateTarget)
				{
					y = rotateTarget;

                    Quaternion r = transform.localRotation;
                    r.y = y;
                    transform.localRotation = r;

                    OnCloseEnd();

                    // OnCloseEnd has just cleared setActive, so the card is hidden unless a close
                    // callback set it back to true.
                    gameObject.SetActive(setActive);
				}
			}
			else // Opening
			{
				y -= Time.deltaTime / rotateTime;
				if (y <= rotateTarget)
				{
					y = rotateTarget;

                    Quaternion r = transform.localRotation;
                    r.y = y;
                    transform.localRotation = r;

                    OnOpenEnd();
                }
            }

            Quaternion t = transform.localRotation;
            t.y = y;
            transform.localRotation = t;
        }
    }

    public bool setActive
    {
        get;
        set;
    }

    public void OnCloseEnd()
    {
        setActive = false;

		if (this.onCloseEnd == null) { return; }
		// Cleared before the call, so a callback that closes the card again starts afresh.
		Action closeEnd = this.onCloseEnd;
		this.onCloseEnd = null;
		closeEnd();
	}

    public void OnOpenEnd()
    {
		if (this.onOpenEnd == null) { return; }
		this.onOpenEnd();
		this.onOpenEnd = null;
	}
}
