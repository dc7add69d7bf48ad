/*
 * Plays the investigate jingle and appends the injected choice string to the choices recorded in
 * the current episode's progress.
 */
using Alsanor.HiddenGame.Model.Player.Progress;

namespace Alsanor.HiddenGame.Controller.Dialogues
{
    public class AddDialogueChoiceCommand : strange.extensions.command.impl.Command
    {
        [Inject]
        public string Choice { get; set; }

        [Inject]
        public Model.Player.Progress.Player Player { get; set; }

        [Inject]
        public PlayJingleSignal PlayJingleSignal { get; set; }

        public override void Execute()
        {
            PlayJingleSignal.Dispatch ("jingle_investigate");
            Player.CurrentEpisode.Progress.ChoicesMade.Add(Choice);
        }
    }

}
