/*
 * Starts a round with the injected game model. It publishes the model on GameState, where
 * HOPlayGameCommand later finds it to detach listeners, sends the active objects to the item
 * listeners, and ticks the model's elapsed time every frame.
 */
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.HiddenGame.Service;
using strange.extensions.command.impl;

namespace Alsanor.HiddenGame.Controller.HO
{

public class HOStartGameCommand : Command
{

	public HOStartGameCommand ()
	{
	}

	[Inject]
	public HOUpdateItemsSignal HOUpdateItemsSignal { get; set; }

	[Inject]
	public HOGameModel HOGameModel { get; set; }

	[Inject]
	public Model.Player.GameState GameState { get; set; }

	[Inject]
	public ITickService TickService { get; set; }

	public override void Execute ()
	{
		// This assignment must come first: RemoveListener in HOPlayGameCommand reads
		// GameState.HOGameModel to unhook the same UpdateElapsedTime delegate.
		GameState.HOGameModel = HOGameModel;

		HOUpdateItemsSignal.Dispatch (HOGameModel.ActiveObjects);

		TickService.FrameUpdateSignal.AddListener (HOGameModel.UpdateElapsedTime);
	}

}
}// namespace Alsanor.HiddenGame.Controller.HO
