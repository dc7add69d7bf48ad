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
using Alsanor.HiddenGame.Views.EpisodeComplete;
using Alsanor.HiddenGame.Views.HOGame;
using Alsanor.HiddenGame.Views.PuzzleGame;
using Alsanor.HiddenGame.Views.EpisodeUnlocked;
using Alsanor.HiddenGame.Views.EpisodeSelection;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Controller.Journal;
using Alsanor.HiddenGame.Views.Popup;
using Alsanor.HiddenGame.Views.Tutorial;
using Alsanor.HiddenGame.Model.Player.Setting.Puzzle.Segments;
using Alsanor.HiddenGame.Model.Audio;
using Alsanor.HiddenGame.Tools;
using Alsanor.HiddenGame.Model.Customer;
using Alsanor.HiddenGame.Construction;
using Alsanor.HiddenGame.Service.Configuration.MetaEvent;
using Alsanor.HiddenGame.Service.Notification;
using Alsanor.HiddenGame.Service.DataMigration;
using Alsanor.HiddenGame.Views.Input;
using Alsanor.Core.UI;
using Alsanor.HiddenGame.Controller.Tutorial;
using Alsanor.HiddenGame.Controller.Audio;
using Alsanor.HiddenGame.Views;
using Alsanor.HiddenGame.Model.Player.Setting.Puzzle;
using Alsanor.HiddenGame.Model.Tutorial;
using Alsanor.HiddenGame.Views.Character;
using Alsanor.HiddenGame.Model.Player.Setting.Puzzle.Actions;
using Alsanor.HiddenGame.Views.Character.Speech;
using Alsanor.HiddenGame.Model.Player.Progress.Timer;
using Alsanor.HiddenGame.Views.HOGame.Timer;
using Alsanor.HiddenGame.Service.ABTesting;
using Alsanor.HiddenGame.Model.Player.Setting.HOGame;
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.HiddenGame.Controller.HOGame;
using Alsanor.HiddenGame.Views;
using Alsanor.HiddenGame.Controller.Timer;
using Alsanor.HiddenGame.Model.Ads;
using Alsanor.HiddenGame.Ads;
using Alsanor.HiddenGame.Model.Shared;
using Alsanor.HiddenGame.Model.Player.Setting.Puzzle.TakeFingerprints;
using Alsanor.HiddenGame.Model.Player.Facebook;
using Alsanor.HiddenGame.Controller.Facebook;
using Alsanor.HiddenGame.Model.Player.Setting.Gift;
using Alsanor.HiddenGame.Views.Notification;

namespace Alsanor.HiddenGame.Controller.Task
{
    /// <summary>
    /// Timing puzzle variant of the base puzzle task command; it only chooses which scene is
    /// opened.
    /// </summary>
    public class DoTimingPuzzleTaskCommand : DoBasePuzzleTaskCommand
    {
        /// <summary>
        /// The base reads this to decide the scene to load; every other step of starting the puzzle
        /// is shared.
        /// </summary>
        protected override MainView MainView
        {
            get { return MainView.TimingPuzzleScene; }
        }

        /// <summary>
        /// Empty on purpose; dependencies are injected and handled by the base class.
        /// </summary>
        public DoTimingPuzzleTaskCommand()
            : base()
        {
        }
    }
}
