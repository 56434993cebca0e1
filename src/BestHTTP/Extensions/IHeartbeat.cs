/*
 * Declares the single callback an object implements to receive heartbeat updates carrying a
 * TimeSpan.
 */
using System;

namespace BestHTTP.Extensions
{
    public interface IHeartbeat
    {
        void OnHeartbeatUpdate(TimeSpan dif);
    }
}
