/*
 * Pauses or resumes a hidden-object round by turning the colliders of every active object off or
 * on, so taps cannot register while paused. The paused flag is then stored in the model. A resume
 * that finds all objects already found dispatches the end-game signal.
 */
using System;
using strange.extensions.command.impl;
using UnityEngine;
using Alsanor.HiddenGame.Model.HOGame;

#pragma warning disable 168 // warning CS0168: The variable 'ex' is declared but never used.
#pragma warning disable 219 // warning CS0219: The variable 'a' is assigned but its value is never used.

namespace Alsanor.HiddenGame.Controller.HO
{
    public class HOPauseCommand : Command
    {
        [Inject]
        public bool Status { get; set; }

        [Inject]
        public HOGameModel HOGameModel { get; set; }

		[Inject]
		public HOEndGameSignal HOEndGameSignal { get; set; }

        public override void Execute()
        {
            // ActiveObjects is only set once scene setup has chosen the objects, so an earlier
            // pause logs an error and does nothing.
            if(HOGameModel.ActiveObjects == null)
            {
                AlsanorDebug.LogError("Scene not fully loaded, but gets paused");
                return;
            }

            Array.ForEach(HOGameModel.ActiveObjects, activeObj => 
                {
                    // Null slots appear after the last waiting object has been activated, so they
                    // are skipped.
                    if(activeObj != null && activeObj.Collider != null)
                    {
                        activeObj.Collider.enabled = !Status;
                    }
                });
            HOGameModel.Paused = Status;

            // A find that completes the round while paused skips the end check in
            // HOItemFoundCommand, so resuming has to end the game here.
            if (!Status && HOGameModel.AllObjectsFound) {
                HOEndGameSignal.Dispatch();
            }
        }
    }
}
