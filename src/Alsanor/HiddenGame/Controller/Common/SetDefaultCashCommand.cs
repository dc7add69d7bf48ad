/*
 * Sets the player's cash to the configured default only when NumTotalSessions is 0, which means
 * the very first session, and logs the new amount.
 */
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service.Configuration;

namespace Alsanor.HiddenGame.Controller.Common
{
    public class SetDefaultCashCommand : strange.extensions.command.impl.Command
    {
        [Inject]
        public Model.Player.Progress.Player Player {
            get;
            set;
        }

        [Inject]
        public GenericConfigurationManager GenericConfigurationManager {
            get;
            set;
        }

        public override void Execute ()
        {
            // UpdateSessionDataForRatingFilterCommand increments NumTotalSessions, so this command
            // has to run before it in the first session to see 0.
            if (Player.NumTotalSessions == 0)
            {
                Player.Cash = GenericConfigurationManager.DefaultCash;
                AlsanorDebug.LogWarning(Player.Cash);
            }
        }
    }
}
