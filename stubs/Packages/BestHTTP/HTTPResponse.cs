// Stands in for BestHTTP's HTTPResponse: a received status line and body.
using System.Collections.Generic;
using System.Text;

namespace BestHTTP
{
	public class HTTPResponse
	{
		string dataAsText;
		List<byte[]> fragments;

		public int StatusCode { get; private set; }
		public string Message { get; private set; }
		public byte[] Data { get; private set; }
		public bool IsSuccess { get { return StatusCode >= 200 && StatusCode < 300; } }
		// The body is read whole before the callback runs, so streaming has always finished by then.
		public bool IsStreamingFinished { get { return true; } }

		// Decoded on first read, so edits made to Data before then show in the text.
		public string DataAsText { get { return dataAsText ?? (dataAsText = Data == null ? null : Encoding.UTF8.GetString(Data)); } }

		public HTTPResponse(int statusCode, string message, byte[] data, List<byte[]> fragments)
		{
			StatusCode = statusCode;
			Message = message;
			Data = data;
			this.fragments = fragments;
		}

		// The fragments not yet taken, or null.
		public List<byte[]> GetStreamedFragments()
		{
			var taken = fragments;
			fragments = null;
			return taken;
		}
	}
}
