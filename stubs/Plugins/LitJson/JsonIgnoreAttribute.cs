// Stand-in for the LitJson fork's JsonIgnore attribute (not LitJson's code). JsonMapper leaves the
// field or property out when writing (Serializing) and/or reading (Deserializing).
using System;

namespace LitJson
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
	public sealed class JsonIgnoreAttribute : Attribute
	{
		public JsonIgnoreAttribute(JsonIgnoreWhen usage = JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)
		{
			Usage = usage;
		}

		public JsonIgnoreWhen Usage { get; private set; }
	}
}
