/*
 * Twelve reader token kinds. None is 0 and is the default.
 */
using System;
namespace LitJson
{
	public enum JsonToken
	{
		None,
		ObjectStart,
		PropertyName,
		ObjectEnd,
		ArrayStart,
		ArrayEnd,
		Int,
		Long,
		Double,
		String,
		Boolean,
		Null
	}
}
