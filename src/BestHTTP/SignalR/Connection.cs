/*
 * Callback signatures a SignalR Connection raises when it connects, closes, or reports an error
 * string.
 */
using BestHTTP;

namespace BestHTTP.SignalR
{
    public delegate void OnConnectedDelegate(Connection connection);
    public delegate void OnClosedDelegate(Connection connection);
    public delegate void OnErrorDelegate(Connection connection, string error);
}
