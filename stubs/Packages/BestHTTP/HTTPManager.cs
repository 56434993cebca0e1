// Stands in for BestHTTP's HTTPManager and its statistics: how many requests are in flight.
namespace BestHTTP
{
	public static class HTTPManager
	{
		internal static int activeRequests;

		public static Statistics.GeneralStatistics GetGeneralStatistics(Statistics.StatisticsQueryFlags queryFlags)
		{
			return new Statistics.GeneralStatistics { ActiveConnections = System.Threading.Volatile.Read(ref activeRequests) };
		}
	}
}

namespace BestHTTP.Statistics
{
	public enum StatisticsQueryFlags
	{
		All
	}

	public struct GeneralStatistics
	{
		public int ActiveConnections;
	}
}
