// Stands in for BestHTTP's HTTPMethods: the methods the app sends.
namespace BestHTTP
{
	public enum HTTPMethods
	{
		Get,
		Post,
		Put
	}
}
