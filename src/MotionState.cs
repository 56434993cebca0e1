/// <summary>
/// The older spelling of EMBaseMotion.MotionState, as HUB_Main compares it.
/// </summary>
public static class MotionState
{
    public const EMBaseMotion.MotionState CLOSED = EMBaseMotion.MotionState.Closed;
}
