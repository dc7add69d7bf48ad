/*
 * Runs one hidden-object round from its start to its end or its quit. Execute charges energy,
 * hooks the end and quit signals, fires the start signal and records the scene start. The command
 * stays retained until one of the two handlers runs. A win releases it. A quit fails it, clears
 * GameState.HOGameModel and loads the main menu. Both paths detach their listeners through
 * RemoveListener, which reads GameState.HOGameModel, so that model must still be set when it runs.
 */
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.HiddenGame.Model.HOGame.Layout;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.Tracking;
using System;
using strange.extensions.command.impl;

namespace Alsanor.HiddenGame.Controller.HO
{
public class HOPlayGameCommand : Command
{

	public HOPlayGameCommand ()
	{
	}

	[Inject]
	public HOStartGameSignal HOStartGameSignal { get; set; }

	[Inject]
	public HOEndGameSignal HOEndGameSignal { get; set; }

	[Inject]
	public ModifyPlayerEnergySignal ModifyPlayerEnergySignal { get; set; }

	[Inject]
	public Model.Player.Progress.Player Player { get; set; }

	[Inject]
	public HOQuitSignal HOQuitSignal { get; set; }

	[Inject]
	public LoadMainMenuSceneSignal LoadMainMenuSceneSignal { get; set; }

	[Inject]
	public PlaySFXSignal PlaySFXSignal { get; set; }

	[Inject]
	public PlayJingleSignal PlayJingleSignal { get; set; }

	[Inject]
	public ITrackingService TrackingService { get; set; }

	[Inject]
	public Model.Player.GameState GameState { get; set; }

	[Inject]
	public ITickService TickService { get; set; }

	public Scene Scene {
		get {
			return Player.CurrentScene;
		}
	}

	public override void Execute ()
	{

		// Keeps the command alive after Execute returns; only HOGameEnded's Release or
		// HOGameQuit's Fail ends it.
		Retain ();

		PlaySFXSignal.Dispatch("start_scene");

		// Energy is charged unless a current task starts immediately. With an EnergyCost of 3, the
		// player's energy is changed by -3.
		if (Player.CurrentTask == null || !Player.CurrentTask.StartImmediately) {
			ModifyPlayerEnergySignal.Dispatch (-Scene.EnergyCost);
		}

		// The handlers are attached before the start signal is dispatched, so an end or quit
		// raised from the start onwards reaches this command.
		HOQuitSignal.AddListener (HOGameQuit);
		HOEndGameSignal.AddListener (HOGameEnded);
        HOStartGameSignal.Dispatch ();

		TrackingService.TrackSceneStart (GameState);
	}

	void HOGameEnded ()
	{
		TrackingService.TrackSceneEnd (GameState.HOGameModel, RoundTracker.RoundOutcome.RoundWon);
        RemoveListener ();

		Release ();
	}

	void HOGameQuit ()
	{
		TrackingService.TrackSceneEnd (
			GameState.HOGameModel,
			RoundTracker.RoundOutcome.RoundQuitOrCanceled
		);

		Player.QuitGameplayInCurrentSession = true;

		RemoveListener ();

		// Fail stops the command sequence this command runs in, so commands queued after a round
		// do not run on a quit.
		Fail ();

		// Cleared only after RemoveListener, because RemoveListener dereferences this model to
		// detach its UpdateElapsedTime handler.
		GameState.HOGameModel = null;

		LoadMainMenuSceneSignal.Dispatch ();
    }

	void RemoveListener ()
	{
		// Detaches the per-frame elapsed-time update that HOStartGameCommand attached to the same
		// model. This throws if GameState.HOGameModel is already null.
		TickService.FrameUpdateSignal.RemoveListener (
			GameState.HOGameModel.UpdateElapsedTime
		);

		HOEndGameSignal.RemoveListener (HOGameEnded);
		HOQuitSignal.RemoveListener (HOGameQuit);
	}

}
}// namespace Alsanor.HiddenGame.Controller.HO
