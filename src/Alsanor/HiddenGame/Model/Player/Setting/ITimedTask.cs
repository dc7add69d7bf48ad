/*
 * A task with a timer period in minutes and an override for the skip cost. Its Progress hides the
 * base member so that it returns timer progress.
 */
using System;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service;
using UnityEngine;
using Alsanor.HiddenGame.Model.General;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
	public interface ITimedTask : IdBased, EpisodeObject, ITask
	{
        float TimerPeriodInMinutes { get; set; }

        int OverwriteSkipTimerCost { get; set; }

        new ITimerTaskProgress Progress { get; set; }
    }
}
