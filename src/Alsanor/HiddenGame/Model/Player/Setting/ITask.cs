using System;
using Alsanor.HiddenGame.Service;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Model.General;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
	/// <summary>
	/// Task definition; ITaskProgress.Task refers back to the same task.
	/// </summary>
	public interface ITask : IdBased, EpisodeObject
	{
		ITaskProgress Progress { get; set; }

		// Determines whether a task can be started in respect of possibl depth of a task and what episode its belonging to
		bool PossibleToStart { get; }

		bool ShowHintInJournal { get; }

		bool IsStoryTask { get; }

		bool StartImmediately { get; set; }

		bool SkipCompleteView { get; set; }

		TaskCategory TaskCategory { get; set; }

		string VariationName { get; set; }

		int BadgesCost { get; set; }
		int MissingGrind { get; }
		int Points { get; set; }

		/// <summary>
		/// Each item comes as an object and as an id string, both settable.
		/// </summary>
		IItem Icon { get; set; }
		string IconId { get; set; }
		IItem Item { get; set; }
		string ItemId { get; set; }

		bool ItemIsOfCorrectType(IItem item);

		string TypeIconName { get; }

        /// <summary>
        /// Direct prerequisites; SuccedingTasks gives the reverse direction.
        /// </summary>
        List<ITask> RequiredTasks { get; set; }

        // returns all tasks that have this task as a requirement
        // useful to get a full overview of the task hierarchy
        IEnumerable<ITask> SuccedingTasks { get; }

        int Depth { get; }

        string NameKey { get; }

		string ButtonKey { get; }

		string GytKey { get; }

		string GrindKey { get; }

		List<Reward> Rewards { get; set; }

		List<SceneAccess> SceneAccesses { get; set; }

		Dialogue DialogueStart { get; set; }

		Dialogue DialogueComplete { get; set; }

		List<Cutscene> Cutscenes { get; set; }

		bool HasCutscene { get; }

		void UpdateIds();

		/// <summary>
		/// Sprite also appears on IItem, but ITask does not extend IItem.
		/// </summary>
		Sprite Sprite { get; }
	}
}
