using System.Collections.Generic;

namespace Alsanor.Lambda.Network.HTTP
{
	/// <summary>
	/// What an IOHttpClient request returns.
	/// </summary>
	public class Response
	{
		public int StatusCode;
		public Dictionary<string, string> Headers = new Dictionary<string, string>();
		public byte[] Body;
	}
}
