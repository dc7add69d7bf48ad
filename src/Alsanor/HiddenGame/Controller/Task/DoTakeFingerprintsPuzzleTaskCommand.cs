/*
 * Puzzle-task command that takes all of its behaviour from DoBasePuzzleTaskCommand and only names
 * the main view it targets, the take-fingerprints puzzle scene.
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
    public class DoTakeFingerprintsPuzzleTaskCommand : DoBasePuzzleTaskCommand
    {

        /// <summary>
        /// Returns a fixed value, so every instance targets the same scene. A different puzzle type
        /// gets its own subclass with its own value here, not a change to this one.
        /// </summary>
        protected override MainView MainView
        {
            get { return MainView.TakeFingerprintsPuzzleScene; }
        }
        /// <summary>
        /// Adds nothing to construction; any setup comes from the base constructor.
        /// </summary>
        public DoTakeFingerprintsPuzzleTaskCommand()
            : base()
        {
        }
    }
}
