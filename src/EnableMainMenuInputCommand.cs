/*
 * Turns main-menu input back on and marks the menu animations as shown. The flag makes
 * CheckAndResumePostGameplayAnimationSequenceCommand fail on later runs.
 */
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.Player;

    public class EnableMainMenuInputCommand : Command
    {
        public EnableMainMenuInputCommand()
        {
        }

        [Inject]
        public DisableInputSignal DisableInputSignal { get; set; }

        [Inject]
        public GameState GameState { get; set; }

        public override void Execute()
        {
            // Dispatching false to the disable-input signal turns input back on.
            DisableInputSignal.Dispatch(false);
            GameState.MainMenuAnimationsShown = true;
        }
	}
