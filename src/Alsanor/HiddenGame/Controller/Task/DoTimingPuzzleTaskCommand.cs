/*
 * Puzzle-task command that takes all of its behaviour from DoBasePuzzleTaskCommand and differs
 * only in the main view it names, the timing puzzle scene.
 */
using Alsanor.HiddenGame.Controller;
using UnityEngine;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Model;
using Alsanor.HiddenGame.Views.PlayerItemPopup;
using Alsanor.HiddenGame.Controller.GameFlow;
using Alsanor.HiddenGame.Setup;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Views.Common;
using Alsanor.HiddenGame.Controller.ThankyouPopup;
using strange.extensions.context.api;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Views.Tutorial;
using Alsanor.HiddenGame.Controller.Tutorial;
using Alsanor.HiddenGame.Controller.Audio;
using Alsanor.HiddenGame.Views;
using Alsanor.HiddenGame.Model.Tutorial;
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.HiddenGame.Views;

namespace Alsanor.HiddenGame.Controller.Task
{
    public class DoTimingPuzzleTaskCommand : DoBasePuzzleTaskCommand
    {
        /// <summary>
        /// Returns a constant on every read; this single value is what separates this command from
        /// the other DoBasePuzzleTaskCommand subclasses, such as the take-fingerprints one.
        /// </summary>
        protected override MainView MainView
        {
            get { return MainView.TimingPuzzleScene; }
        }

        /// <summary>
        /// Only forwards to the base constructor.
        /// </summary>
        public DoTimingPuzzleTaskCommand()
            : base()
        {
        }
    }
}
