/*
 * Shows the current task's cutscene whose TaskState matches the game's current task state. When
 * the lookup yields null, the base command shows nothing.
 */
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.General;
namespace Alsanor.HiddenGame.Controller.Cutscenes
{
    public class ShowTaskCutsceneCommand : ShowCutsceneCommand
    {
        [Inject]
        public GameState GameState {
            get;
            set;
        }

        protected override Cutscene CutsceneToShow {
            get {
                var taskState = GameState.TaskState;
                return Player.CurrentTask.Cutscenes.Find (cs => cs.TaskState == taskState);
            }
        }
    }
}
