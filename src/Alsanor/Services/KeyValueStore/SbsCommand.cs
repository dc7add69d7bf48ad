/*
 * Server command record. completed_at 0 marks a pending command, and the JsonIgnore properties are
 * computed and never serialized.
 */
using System;
using LitJson;
using SbsCommands = Alsanor.HiddenGame.Controller.SbsCommands;

namespace Alsanor.Services.KeyValueStore {
	public class SbsCommand {
		/**
		Generic command message for the SBS Server
		*/
		public int created_at;
		public string name;
		public string id;
		public object[] args;
		public int completed_at;
		public bool success;
		public string result;

		[JsonIgnore(JsonIgnoreWhen.Serializing|JsonIgnoreWhen.Deserializing)]
		public bool IsPending
		{
			get { return this.completed_at==0; }
		}

		[JsonIgnore(JsonIgnoreWhen.Serializing|JsonIgnoreWhen.Deserializing)]
		public SbsCommands.SbsCommandType Type
		{
			// Enum.Parse throws if name matches no SbsCommandType member.
			get { return (SbsCommands.SbsCommandType)Enum.Parse(typeof(SbsCommands.SbsCommandType), this.name); }
		}
	}
}
