/*
 * Numbers player item kinds: None is -1, so Cash is 0 and each later member counts up by one.
 */
namespace Alsanor.HiddenGame.Model.Player.Progress {
    public enum PlayerItem {
        None = -1,
        Cash,
        Energy,
        Badge,
        HintToken,
        SuperHintToken,
        PuzzlePiece,
        TaskTimerSkip,
        EpisodeGateSkip,
        ConditionalEnergyRefill,
        EpisodePreorder,
        // Inapp items:
        EnergyRefill,
        EnergyBarExtension,
        // Old challenges:
        FilePart
    }
}
