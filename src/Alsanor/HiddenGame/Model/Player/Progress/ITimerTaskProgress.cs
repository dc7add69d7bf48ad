/*
 * Adds timer state to task progress: an assignable start date, a read-only completion date, time
 * remaining and started flag, and a flag for skipping by buying in the session. A time service is
 * handed in through LinkTimeService, and CompleteTimeNow acts on the timer.
 */
using UnityEngine;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Service;
using System;

namespace Alsanor.HiddenGame.Model.Player.Progress
{
    public interface ITimerTaskProgress : IdBased, ITaskProgress
    {
		DateTime StartDate { get; set; }
        
        DateTime CompleteDate { get; }
        
        TimeSpan TimeSpanTillCompletion { get; }
        
        bool Started { get; }

        bool SkippedByBuyingInSession { get; }

        void CompleteTimeNow();

        void LinkTimeService(ITimeService timeService);
    }
}
