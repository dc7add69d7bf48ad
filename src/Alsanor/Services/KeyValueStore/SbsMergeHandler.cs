/*
 * Merges local and server data into the single data item to keep.
 */
using Alsanor.Services.Core.Data;

namespace Alsanor.Services.KeyValueStore
{
	public delegate ISbsData SbsMergeHandler (ISbsData myData, ISbsData serverData);
}
