/*
 * Error analytics constants: metadata keys built by adding a suffix to one shared prefix, plus
 * three size limits.
 */
using Alsanor.ErrorHandling;

namespace Alsanor.Services.ErrorAnalytics
{
	public static class Constants
	{
		public const string MetaPrefix = "__SDK_EA_";
		public const string MetaKeySource = MetaPrefix + "source";
		public const string MetaKeyEncodingError = MetaPrefix + "encoding_error";
		public const int MaxMetaDataSize = 4000;
		public const int MaxObjectsToSerializeSize = 6000;
		public const int MaxParseableExceptionLogSize = 200;
	}
}
