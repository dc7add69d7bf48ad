/*
 * Groups tasks as story, bonus or journal navigation entries.
 */
namespace Alsanor.HiddenGame.Model.Player.Setting {
    public enum TaskCategory {
        Story,
        Bonus,
        JournalNavigation
    }
}
