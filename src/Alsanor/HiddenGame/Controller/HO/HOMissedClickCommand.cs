/*
 * Counts a tap that hit no hidden object in the shared game model and plays the incorrect-tap
 * sound.
 */
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model.HOGame;

#pragma warning disable 168 // warning CS0168: The variable 'ex' is declared but never used.
#pragma warning disable 219 // warning CS0219: The variable 'a' is assigned but its value is never used.

namespace Alsanor.HiddenGame.Controller.HO
{
    public class HOMissedClickCommand : Command
    {
        [Inject]
        public HOGameModel HOGameModel { get; set; }

        [Inject]
        public PlaySFXSignal PlaySFXSignal { get; set; }

        public override void Execute()
        {
            // The miss counter lives in HOGameModel so other code reading the model can use it.
            HOGameModel.MissedClicks++;
            PlaySFXSignal.Dispatch("tap_incorr");
        }
    }
}
