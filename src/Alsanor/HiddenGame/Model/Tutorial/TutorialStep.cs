/*
 * Named tutorial steps, with None first. The other steps cover items, tasks, timer tasks, episode
 * gates and the game loop.
 */
namespace Alsanor.HiddenGame.Model.Tutorial {
    public enum TutorialStep
    {
        None,
        HOItem,
        TaskComplete,
        EndRound,
        BadgeTask,
        TimerTaskStart,
        TimerTaskSkip,
        EpisodeGateFreeGift,
        EpisodeGateSkip,
        TutorialGameLoop
    }
}
