/*
 * Eight value kinds. None is 0 and is the default.
 */
using System;
namespace LitJson
{
	public enum JsonType
	{
		None,
		Object,
		Array,
		String,
		Int,
		Long,
		Double,
		Boolean
	}
}
