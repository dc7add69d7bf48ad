/*
 * Spends one regular hint charge to point at a random remaining hidden object. When the player has
 * charges, it plays the hint sound, picks a random non-null entry from the active objects and
 * dispatches it for display.
 */
using System.Linq;
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.HiddenGame.Model.HOGame.Layout;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Service.Configuration;

namespace Alsanor.HiddenGame.Controller.HO
{
    public class HOHintCommand : Command
    {
        public HOHintCommand()
        { }

        [Inject]
        public HOGameModel HOGameModel { get; set; }

        [Inject]
        public HOShowHintForObjectSignal HOShowHintForObjectSignal { get; set; }

        [Inject]
        public Player Player { get; set; }
        [Inject]
        public PlaySFXSignal PlaySFXSignal { get; set; }


        public override void Execute()
        {
            if (Player.RegularHintCharge > 0)
            {
                PlaySFXSignal.Dispatch("reg_hint");

                // Null slots in ActiveObjects are filtered out first. The charge is spent only
                // when an object was actually returned and shown, although the sound plays either
                // way.
                HOContainer item = HOGameModel.ActiveObjects.Where(activeObj => activeObj != null).ToList().RandomElement(false);

                if (item != null)
                {
                    HOShowHintForObjectSignal.Dispatch(item);
                    Player.RegularHintCharge--;
                }
            }
        }
    }
}
