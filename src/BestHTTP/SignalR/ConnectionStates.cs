using System;

using BestHTTP;
using BestHTTP.Logger;
using BestHTTP.Extensions;

namespace BestHTTP.SignalR
{
    /// <summary>
    /// KeepAlive is 0, so an unset value names the content-free keep-alive type rather than Data.
    /// </summary>
    public enum MessageTypes
    {
        /// <summary>
        /// Used for to keep the connection open, no other contents then {}
        /// </summary>
        KeepAlive,

        /// <summary>
        /// The response contains one or more messages calls that needs to be handled.
        /// </summary>
        Data,

        /// <summary>
        /// The response contains multiple messages from the server.
        /// </summary>
        Multiple,

        /// <summary>
        /// The response contains the result of a hub connection.
        /// </summary>
        Result,

        /// <summary>
        /// The response is a failure, will contain an 'E' item in the JSon object.
        /// </summary>
        Failure,

        /// <summary>
        /// Not really a response but a message to identify a method call response.
        /// </summary>
        MethodCall,

        /// <summary>
        /// The Message contains a progress report.
        /// </summary>
        Progress
    }

    /// <summary>
    /// Initial is 0, so a default value reads as Initial. Closed is last at 6, and adding states in
    /// between changes the later numbers.
    /// </summary>
    public enum ConnectionStates
    {
        /// <summary>
        /// Initial state of the connection.
        /// </summary>
        Initial,

        /// <summary>
        /// Connection's performing authentication.
        /// </summary>
        Authenticating,

        /// <summary>
        /// Connection's performing protocol negotiation.
        /// </summary>
        Negotiating,

        /// <summary>
        /// Connection is started, but not yet connected.
        /// </summary>
        Connecting,

        /// <summary>
        /// Connection is connected and operational.
        /// </summary>
        Connected,

        /// <summary>
        /// Connection lost its connection and tries to reestablish it.
        /// </summary>
        Reconnecting,

        /// <summary>
        /// Connection is ended.
        /// </summary>
        Closed
    };
}
