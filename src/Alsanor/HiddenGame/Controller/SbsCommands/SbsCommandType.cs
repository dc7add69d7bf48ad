/*
 * Nine command kinds with implicit values 0 to 8: Set/Add pairs for cash, energy and badges, then
 * three set-only kinds.
 */
namespace Alsanor.HiddenGame.Controller.SbsCommands
{
    public enum SbsCommandType
    {
        SetCash,
        AddCash,
        SetEnergy,
        AddEnergy,
        SetBadges,
        AddBadges,
        SetMaxEnergy,
        SetDailyRewardDelta,
        SetCurrentEpisodeId
    }
}
