/*
 * Shows the current episode's trailer through the base cutscene flow; a null trailer shows
 * nothing.
 */
using Alsanor.HiddenGame.Model.General;
namespace Alsanor.HiddenGame.Controller.Cutscenes
{
    public class ShowTrailerCommand : ShowCutsceneCommand
    {
        protected override Cutscene CutsceneToShow {
            get {
                return Player.CurrentEpisode.Trailer;
            }
        }
    }
}
