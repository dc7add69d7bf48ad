/*
 * Reads an episode's dialogue worksheet and rebuilds, from its rows, each task's start and
 * complete dialogues and the clue frames of gather-your-thoughts tasks. The rows are grouped under
 * their key prefixed with the episode id. Each dialogue or frame list is cleared and then refilled
 * from the group whose key matches its id. Each row becomes a DialogueLine with four speaker
 * slots, an active speaker index, a choice type, a clue and an effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Alsanor.HiddenGame.Model.Player.Setting;
using Promises;
using Alsanor.GoogleDocs;
using Alsanor.HiddenGame.Constants;
namespace Alsanor.HiddenGame.Service
{
	public class DialogueConfigurationUpdater
	{
		public class DialogueConfigurationLine
		{
			private string _key;
			public string left;
			public string leftmood;
			public string centerleft;
			public string centerleftmood;
			public string centerright;
			public string centerrightmood;
			public string right;
			public string rightmood;
			public string speaker;
			public string item;
			public string choiceoftype;
			public string showonlyincaseofoption;
			public string playeffect;
			public string key
			{
				get
				{
					return this._key;
				}
				set
				{
					// Keys are stored lowercased and trimmed, so they match dialogue ids that
					// UpdateDialogue lowercases and trims the same way.
					this._key = ((value != null) ? value.ToLower().Trim() : value);
				}
			}
			public override string ToString()
			{
				return string.Format("[DialogueConfigurationLine: key={0}, left={1}, leftMood={2}, centerleft={3}, centerleftMood={4}, centerright={5}, centerrightMood={6}, right={7}, rightMood={8}, speaker={9}, item={10}, choiceOfType={11}, showOnlyInCaseOfOption={12}]", new object[]
				{
					this.key,
					this.left,
					this.leftmood,
					this.centerleft,
					this.centerleftmood,
					this.centerright,
					this.centerrightmood,
					this.right,
					this.rightmood,
					this.speaker,
					this.item,
					this.choiceoftype,
					this.showonlyincaseofoption
				});
			}
		}
		public static Promise<Episode> UpdateDialogueConfiguration(Episode episode, bool async)
		{
			string folderName = "HiddenGame/Story+ArtContent/Localization/" + episode.Id;
			Debug.Log("Getting dialogue configuration for " + episode.Id);
			Promise<DialogueConfigurationUpdater.DialogueConfigurationLine[]> promise = null;
			// When async is false the rows are read directly and wrapped in a promise, so both
			// paths run the same Then continuation.
			if (async)
			{
				promise = WorksheetReader.GetTable<DialogueConfigurationUpdater.DialogueConfigurationLine>(folderName, DataConstants.GetEpisodeDialogueLocalizationSpreadSheet(episode.Id), "Dialogues");
			}
			else
			{
				DialogueConfigurationUpdater.DialogueConfigurationLine[] entries = WorksheetReader.GetTableAwait<DialogueConfigurationUpdater.DialogueConfigurationLine>(folderName, DataConstants.GetEpisodeDialogueLocalizationSpreadSheet(episode.Id), "Dialogues");
				promise = Promise.WithAction<DialogueConfigurationUpdater.DialogueConfigurationLine[]>(delegate
				{
					return entries;
				});
			}
			return promise.Then<Episode>(delegate(DialogueConfigurationUpdater.DialogueConfigurationLine[] allEntries)
			{
				Dictionary<string, List<DialogueConfigurationUpdater.DialogueConfigurationLine>> dictionary = new Dictionary<string, List<DialogueConfigurationUpdater.DialogueConfigurationLine>>(StringComparer.OrdinalIgnoreCase);
				// Null rows and rows with an empty key are skipped.
				foreach (DialogueConfigurationUpdater.DialogueConfigurationLine current in (from line in allEntries
				where line != null && !string.IsNullOrEmpty(line.key)
				select line))
				{
					// Example: episode id "EP1" and row key "intro" give "ep1.intro", because the
					// setter lowercases the combined key. Rows sharing a key keep sheet order in
					// one list, and that list becomes the dialogue's line order.
					current.key = episode.Id + "." + current.key;
					if (!dictionary.ContainsKey(current.key))
					{
						dictionary[current.key] = new List<DialogueConfigurationUpdater.DialogueConfigurationLine>();
					}
					dictionary[current.key].Add(current);
				}
				foreach (ITask task in episode.Tasks)
				{
					DialogueConfigurationUpdater.UpdateDialogue(task, task.DialogueStart, dictionary);
					DialogueConfigurationUpdater.UpdateDialogue(task, task.DialogueComplete, dictionary);
					if (task is GatherYourThoughtsTask)
					{
						DialogueConfigurationUpdater.UpdateGatherYourThoughtsFrames((GatherYourThoughtsTask)task, dictionary);
					}
				}
				Debug.Log("done.");
				return episode;
			});
		}
		private static void UpdateDialogue(ITask task, Dialogue dialogue, Dictionary<string, List<DialogueConfigurationUpdater.DialogueConfigurationLine>> dialogueDict)
		{
			try
			{
				if (dialogue != null)
				{
					// Lines are cleared before the lookup, so a dialogue whose id has no rows ends
					// up empty.
					dialogue.Lines.Clear();
					string key = dialogue.Id.ToLower().Trim();
					if (dialogueDict.ContainsKey(key))
					{
						foreach (DialogueConfigurationUpdater.DialogueConfigurationLine current in dialogueDict[key])
						{
							dialogue.Lines.Add(DialogueConfigurationUpdater.CreateDialogueLine(current));
						}
					}
				}
				else
				{
					// This runs once for the start dialogue and once for the complete dialogue. A
					// task with both null therefore logs this error twice.
					if (task.DialogueStart == null && task.DialogueComplete == null)
					{
						Debug.LogError(string.Format("Task '{0}' has no dialogue start _and_ no dialogue complete object!", new object[]
						{
							task
						}));
					}
				}
			}
			catch (Exception ex)
			{
				// Exceptions are logged and swallowed, so one failing dialogue does not stop the
				// remaining tasks from updating.
				Debug.LogError(ex);
			}
		}
		private static void UpdateGatherYourThoughtsFrames(GatherYourThoughtsTask task, Dictionary<string, List<DialogueConfigurationUpdater.DialogueConfigurationLine>> dialogueDict)
		{
			try
			{
				task.Frames.Clear();
				// Only the key of frame 0 is looked up. Every row under that key becomes one
				// frame, with the row's item as its ClueId.
				string key = task.GetFrameLocaKey(0);
				if (dialogueDict.ContainsKey(key))
				{
					foreach (DialogueConfigurationUpdater.DialogueConfigurationLine current in dialogueDict[key])
					{
						task.Frames.Add(new GatherYourThoughtsTask.Frame
						{
							ClueId = current.item
						});
					}
				}
			}
			catch (Exception ex)
			{
				Debug.LogError(ex);
			}
		}
		private static DialogueLine CreateDialogueLine(DialogueConfigurationUpdater.DialogueConfigurationLine configLine)
		{
			DialogueLine result = new DialogueLine();
			// Slots 0 to 3 take left, centerleft, centerright and right in that order. A slot
			// whose name is empty stays null.
			result.Speakers[0] = DialogueConfigurationUpdater.GetSpeaker(configLine.left, configLine.leftmood);
			result.Speakers[1] = DialogueConfigurationUpdater.GetSpeaker(configLine.centerleft, configLine.centerleftmood);
			result.Speakers[2] = DialogueConfigurationUpdater.GetSpeaker(configLine.centerright, configLine.centerrightmood);
			result.Speakers[3] = DialogueConfigurationUpdater.GetSpeaker(configLine.right, configLine.rightmood);
			result.Clue = configLine.item;
			// Gives the index of the first non-null slot whose id equals the speaker column,
			// ignoring case, or -1 when no slot matches.
			result.ActiveSpeakerIndex = Array.FindIndex<Speaker>(result.Speakers, (Speaker s) => s != null && s.Id.EqualsIgnoreCase(configLine.speaker));
			result.Choice = DialogueConfigurationUpdater.GetEnum<DialogueLine.ChoiceType>(configLine.choiceoftype);
			result.ShowOnlyInCaseOfOption = configLine.showonlyincaseofoption;
			// An effect name that does not parse throws here. UpdateDialogue's catch logs it, and
			// that dialogue keeps only the lines added before the failing row.
			result.playEffect = (string.IsNullOrEmpty(configLine.playeffect) ? DialogueEffect.None : ((DialogueEffect)Enum.Parse(typeof(DialogueEffect), configLine.playeffect)));
			return result;
		}
		private static Speaker GetSpeaker(string id, string mood)
		{
			if (!string.IsNullOrEmpty(id))
			{
				return new Speaker
				{
					Id = id.ToLower().Trim(),
					Mood = DialogueConfigurationUpdater.GetEnum<Speaker.MoodType>(mood)
				};
			}
			return null;
		}
		/// <summary>
		/// Returns default(T), the enum's zero value, whenever Enum.Parse throws, such as for null,
		/// empty or unmatched text. Matching is case-sensitive.
		/// </summary>
		private static T GetEnum<T>(string description) where T : struct
		{
			try
			{
				return (T)Enum.Parse(typeof(T), description);
			}
			catch (Exception)
			{
				return default(T);
			}
		}
	}
}
