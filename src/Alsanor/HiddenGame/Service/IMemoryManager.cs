/*
 * Holds the shared in-memory player, UI flow model and game state, each of which can be read and
 * replaced.
 */
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Model.Player;

namespace Alsanor.HiddenGame.Service
{
    public interface IMemoryManager {
        Player Player { get; set; }  

        UIFlowModel UIFlowModel { get; set; }

        GameState GameState { get; set; }
    }
}
