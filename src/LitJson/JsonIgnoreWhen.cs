/*
 * Flags enum, so Serializing | Deserializing (value 3) covers both directions. Never is 0.
 */
using System;
namespace LitJson
{
	[Flags]
	public enum JsonIgnoreWhen
	{
		Never = 0,
		Serializing = 1,
		Deserializing = 2
	}
}
