// Stands in for BestHTTP's HTTPRequestStates: where a request is, as its callback sees it.
namespace BestHTTP
{
	public enum HTTPRequestStates
	{
		Initial,
		Processing,
		Finished,
		Error,
		Aborted,
		ConnectionTimedOut,
		TimedOut
	}
}
