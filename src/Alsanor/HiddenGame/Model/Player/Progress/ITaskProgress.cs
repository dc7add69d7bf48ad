/*
 * Progress record for one task, linked back to that task: callers start it, complete it
 * (optionally forced) or reset it, and read whether it can be completed, whether it is completed,
 * and when.
 */
using System;
using Alsanor.HiddenGame.Service;
using UnityEngine;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Service.Configuration;

namespace Alsanor.HiddenGame.Model.Player.Progress
{
    public interface ITaskProgress : IdBased
    {
        ITask Task { get; set; }

        void Start();

        void Complete(bool forceComplete = false);

        void Reset();

        bool CanBeCompleted { get; }

        bool Completed { get; }

        DateTime CompletionTimestamp { get; }
    }
}
