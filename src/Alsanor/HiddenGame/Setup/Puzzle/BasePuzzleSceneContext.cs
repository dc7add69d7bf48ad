/*
 * Shared setup for puzzle scenes. Each subclass supplies its StartSignal binding through the
 * abstract hook, which BootstrapCommands calls before it binds the start, end and music signals
 * common to all puzzles. The base also binds the PuzzleHudView mediator, a singleton
 * PuzzleGameModel and four singleton puzzle signals. The fade flags are worked out afresh on each
 * read, from the current task.
 */
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Controller.Puzzles;
using UnityEngine;
using Alsanor.HiddenGame.Views.Puzzle;
using Alsanor.HiddenGame.Model.Puzzle;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Controller.Audio;
using Alsanor.HiddenGame.Controller.Achievement;

namespace Alsanor.HiddenGame.Setup.Puzzle
{
	public abstract class BasePuzzleSceneContext : HiddenBaseContext
	{
		public BasePuzzleSceneContext(){}
		public BasePuzzleSceneContext(MonoBehaviour view, bool autoStartup) : base(view, autoStartup)
		{
		}

		protected abstract void BindPuzzleStartSignalWithPuzzleInitCommand();

		public override bool FadeInOnStart
		{
			get
			{
				// Player must be resolvable from this injector, whether bound here or in a parent
				// context.
				var currentTask = injectionBinder.GetInstance<Player>().CurrentTask;
				// Fades in only when there is no start dialogue. A null task, a null DialogueStart
				// or null/empty Lines gives true, while a DialogueStart with two lines gives
				// false. The || chain stops before dereferencing anything null.
				return currentTask == null || currentTask.DialogueStart == null || currentTask.DialogueStart.Lines.IsNullOrEmptyCollection();
			}
		}

		public override bool FadeOutOnExit
		{
			get
			{
				var currentTask = injectionBinder.GetInstance<Player>().CurrentTask;
				// This applies the FadeInOnStart rule to DialogueComplete.
				return currentTask == null || currentTask.DialogueComplete == null || currentTask.DialogueComplete.Lines.IsNullOrEmptyCollection();
			}
		}

		protected override void BootstrapCommands()
		{
			BindPuzzleStartSignalWithPuzzleInitCommand();
			commandBinder.Bind<StartPuzzleSignal>().To<StartPuzzleCommand>();
			// EndPuzzleGameCommand finishes before FinishPuzzleAchievementCommand runs.
			commandBinder.Bind<EndPuzzleSignal>().To<EndPuzzleGameCommand>().To<FinishPuzzleAchievementCommand>().InSequence();
			commandBinder.Bind<StartPuzzleMusicSignal>().To<PlayPuzzleSceneMusicCommand>();
		}

		protected override void BootstrapServices()
		{
		}

		protected override void BootstrapViews()
		{
			mediationBinder.Bind<PuzzleHudView>().To<PuzzleHudMediator>();
		}

		protected override void BootstrapModels()
		{
			injectionBinder.Bind<PuzzleGameModel>().ToSingleton();
		}

		protected override void BootstrapSignals()
		{
			injectionBinder.Bind<SetupPuzzleViewSignal>().ToSingleton();
			injectionBinder.Bind<PuzzlePausedSignal>().ToSingleton();
			injectionBinder.Bind<PuzzleCompletedSignal>().ToSingleton();
			injectionBinder.Bind<SkipPuzzleSignal>().ToSingleton();
		}
	}
}
