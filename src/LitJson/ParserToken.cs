/*
 * Nineteen parser symbols numbered 65536 to 65554. All of them lie above 65535, the largest char
 * value, so none equals a char code.
 */
using System;
namespace LitJson
{
	internal enum ParserToken
	{
		None = 65536,
		Number,
		True,
		False,
		Null,
		CharSeq,
		Char,
		Text,
		Object,
		ObjectPrime,
		Pair,
		PairRest,
		Array,
		ArrayPrime,
		Value,
		ValueRest,
		String,
		End,
		Epsilon
	}
}
