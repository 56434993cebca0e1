using UnityEngine;

/// <summary>
/// Base of the UI motions: holds the state that panels wait on.
/// </summary>
public class EMBaseMotion : MonoBehaviour
{
    public enum MotionState
    {
        Closed,
        Open
    }

    public MotionState motionState { get; protected set; } = MotionState.Closed;
}
