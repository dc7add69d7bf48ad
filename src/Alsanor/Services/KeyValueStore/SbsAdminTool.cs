/*
 * Keeps a server-side command list from the key-value bucket "Command" in a static field.
 * UpdateCommandList refreshes that list. ProcessCommands passes each pending command to a caller's
 * processor, marks the ones it accepts as completed, and then writes the whole list back. Until
 * UpdateCommandList has loaded a list, processing does nothing.
 */
using Alsanor.Services.Core.Data;
using LitJson;
using System.Collections.Generic;
using System;
using Alsanor.HiddenGame.Controller;

namespace Alsanor.Services.KeyValueStore {


	public static class SbsAdminTool {


		const Int32 formatVersion = 1;

		static List<SbsCommand> commandList = null;

		public static List<SbsCommand> UpdateCommandList ()
		{
			try {
				// A missing bucket leaves the previous list unchanged; a read or parse exception
				// is logged and also keeps it.
				var json = SBS.KeyValueStore.ReadFromBucket ("Command");
				if (json != null) {
					commandList = Json.Deserialize<List<SbsCommand>> (json.Data);
				}
			} catch (Exception e) {
				AlsanorDebug.LogWarning(e);
			}
			return commandList;
		}

		static void SaveList ()
		{
			SBS.KeyValueStore.WriteJsonToBucket ("Command", Json.Serialize (commandList), formatVersion, MergeHandler);
		}

		/// <summary>
		/// Given local and server data, always returns the server data.
		/// </summary>
		static ISbsData MergeHandler (ISbsData myData, ISbsData serverData)
		{
			return serverData;
		}


		/**
	processCommand is a lambda expression to avoid dependencies.
	\returns true if the command was consumed
	*/
		public delegate bool ProcessCommandDelegate (SbsCommand command);

		public static void ProcessCommands (ProcessCommandDelegate processor)
		{
			DoProcessing(processor, commandList);
		}

		private static void DoProcessing(ProcessCommandDelegate processor, List<SbsCommand> list) {
			if (list != null) {
				foreach (var command in list) {
					AlsanorDebug.Trace(command.IsPending, command.name);
					var shouldFinishCommand = false;

					// Only pending commands are ever finished. With a processor, && makes sure it
					// is called only for pending ones.
					if (processor == null) {
						shouldFinishCommand = command.IsPending; // if no processor is available then finish pending commands
					} else {
						shouldFinishCommand = command.IsPending && processor(command); // if procssor returns true, finish command
					}

					// Save current state
					if (shouldFinishCommand) {
						FinishCommand(command);
					}
				}
				// The list is saved after every pass, even when nothing finished.
				SaveList();
			}
		}

		/// <summary>
		/// Extension method giving whole seconds since 1970-01-01 and ignoring DateTime.Kind; for
		/// example, 1970-01-02 gives 86400.
		/// </summary>
		public static int GetUnixTimeStamp(this DateTime dateTime) {
			return (Int32) dateTime.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
		}

		/// <summary>
		/// Changes the command in memory only; the caller is responsible for saving.
		/// </summary>
		private static void FinishCommand(SbsCommand command) {
			command.completed_at = GetUnixTimeStamp(DateTime.UtcNow);
			command.success = true;
			command.result = "ok";
		} 

		// Use this only outside of ProcessCommands()
		public static void FinishCommandAndSave (SbsCommand command)
		{
			FinishCommand(command);

			// Save current state
			SaveList();
		}


	}
}
