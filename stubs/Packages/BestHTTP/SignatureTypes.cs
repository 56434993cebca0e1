// Stands in for the BestHTTP types that the app's own BestHTTP delegates name in their signatures and nothing else uses.
namespace BestHTTP
{
	public class ConnectionBase { }
}

namespace BestHTTP.Futures
{
	public interface IFuture<T> { }
}

namespace BestHTTP.ServerSentEvents
{
	public class EventSource { }

	public class Message { }
}

namespace BestHTTP.SignalR
{
	public class Connection { }
}
