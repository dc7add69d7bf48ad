/*
 * Reflected member info, whether that member is a field, and its type.
 */
using System;
using System.Reflection;

namespace Alsanor.LitJSON
{
	internal struct PropertyMetadata
	{
		public MemberInfo Info;
		public bool IsField;
		public Type Type;
	}
}
