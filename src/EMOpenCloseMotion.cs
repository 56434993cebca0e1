using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Opens and closes a UI element. Nothing is animated: Open and Close reach their state at once and
/// then fire onOpenEnd or onCloseEnd, the events the scene wires to the panels that wait on them
/// (e.g. QuizQuestionsGame.MoveIn_AnswerButtons_Done, Survey.OnCloseEnd).
/// </summary>
public class EMOpenCloseMotion : EMBaseMotion
{
    /// <summary>
    /// The older spelling of the state, as UpdatingInformation compares it.
    /// </summary>
    public static class MOTION_STATE
    {
        public const MotionState OPENED = MotionState.Open;
    }

    [Serializable]
    public class Easing
    {
        public float time;
    }

    [Serializable]
    public class MotionProperties
    {
        public bool isMove;
        public Easing moveEasing = new Easing();
    }

    public bool OpenAtStart = true;         // opens itself whenever it is enabled
    public bool disableAfterClose = true;   // deactivates its object once closed
    public bool triggeredAnimation;         // left to other code; panels neither open nor wait on it

    public MotionProperties openProp = new MotionProperties();
    public MotionProperties closeProp = new MotionProperties();

    public UnityEvent onOpenEnd = new UnityEvent();
    public UnityEvent onCloseEnd = new UnityEvent();

    public float alpha { get; private set; }

    void OnEnable()
    {
        if (OpenAtStart && motionState != MotionState.Open)
        {
            Open();
        }
    }

    /// <summary>
    /// Activates the object and opens it. The flag is taken for the callers; every open completes
    /// at once, so it changes nothing.
    /// </summary>
    public void Open(bool restart = false)
    {
        // The state is set first, so the OnEnable that SetActive runs does not open it twice.
        motionState = MotionState.Open;
        SetAlpha(1f);
        gameObject.SetActive(true);
        onOpenEnd.Invoke();
    }

    /// <summary>
    /// Closes at once; the close event comes last, so a listener may open the motion again.
    /// </summary>
    public void Close(bool restart = false)
    {
        MakeClosed();
        onCloseEnd.Invoke();
    }

    /// <summary>
    /// Closed straight away, without the close event.
    /// </summary>
    public void MakeClosed()
    {
        HideUIElement();
        SetStateToClose();
        if (disableAfterClose)
        {
            gameObject.SetActive(false);
        }
    }

    public void HideUIElement()
    {
        SetAlpha(0f);
    }

    /// <summary>
    /// A CanvasGroup on the object shows the same alpha, so a closed element that stays active is
    /// still invisible.
    /// </summary>
    void SetAlpha(float value)
    {
        alpha = value;
        CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
        if (canvasGroup)
        {
            canvasGroup.alpha = value;
        }
    }

    public void SetStateToClose()
    {
        motionState = MotionState.Closed;
    }

    /// <summary>
    /// The open move would start from the current position; with no animation there is nothing to
    /// record.
    /// </summary>
    public void RecalcInitialPosition()
    {
    }
}
