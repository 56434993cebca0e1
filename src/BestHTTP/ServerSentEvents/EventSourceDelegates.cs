/*
 * Callback signatures an EventSource raises for general events, messages, errors, retries and
 * state changes, plus the States enum it moves through.
 */
namespace BestHTTP.ServerSentEvents
{
    public delegate void OnGeneralEventDelegate(EventSource eventSource);
    public delegate void OnMessageDelegate(EventSource eventSource, Message message);
    public delegate void OnErrorDelegate(EventSource eventSource, string error);
    /// <summary>
    /// The only delegate here with a result: the handler answers with a bool.
    /// </summary>
    public delegate bool OnRetryDelegate(EventSource eventSource);
    public delegate void OnEventDelegate(EventSource eventSource, Message message);
    /// <summary>
    /// Both the old and new state are passed, so handlers can react to specific transitions.
    /// </summary>
    public delegate void OnStateChangedDelegate(EventSource eventSource, States oldState, States newState);

    public enum States
    {
        Initial,
        Connecting,
        Open,
        Retrying,
        Closing,
        Closed
    }
}
