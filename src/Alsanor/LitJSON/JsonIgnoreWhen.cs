/*
 * Flags for when to ignore a member: never, when serializing, when deserializing, or both
 * combined.
 */
using System;

namespace Alsanor.LitJSON
{
	[Flags]
	public enum JsonIgnoreWhen
	{
		Never = 0,
		Serializing = 1 << 0,
		Deserializing = 1 << 1
	}
}
