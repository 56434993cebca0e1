namespace BestHTTP.Futures
{
    /// <summary>
    /// Possible states of a Future.
    /// </summary>
    public enum FutureState
    {
        /// <summary>
        /// The initial state of a Future.
        /// </summary>
        Pending,

        /// <summary>
        /// A state where the Future is processed. Can be set manually while in Pending state, or automatically by the library when the Assign function is called.
        /// </summary>
        Processing,

        /// <summary>
        /// This is a final state. After a Future into this state, the Value and OnSuccess, Callbacks can be used.
        /// </summary>
        Success,

        /// <summary>
        /// This is a final state. After a Future into this state, the Error and OnError, Callbacks can be used.
        /// </summary>
        Error
    }
}
