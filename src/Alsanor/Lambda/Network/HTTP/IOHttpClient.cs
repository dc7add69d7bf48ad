using System;

namespace Alsanor.Lambda.Network.HTTP
{
	public interface IOHttpClient
	{
		/// <summary>
		/// System here resolves to Alsanor.Lambda.System, not the .NET namespace.
		/// </summary>
		System.IO<Response> Post (String endpoint, Byte[] body);
		System.IO<Response> Get (String endpoint);
	}
}
