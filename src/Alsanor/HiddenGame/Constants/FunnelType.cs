/*
 * Funnel step names written in lower snake case, so ToString gives the text as written. There are
 * nineteen members with implicit values 0 to 18, so inserting a member shifts every value after
 * it.
 */
namespace Alsanor.HiddenGame.Constants
{
    public enum FunnelType
    {
        task_start,
        task_complete,
        item_found,
        puzzle_start,
        puzzle_tutorial_start,
        puzzle_complete,
        timer_started,
        timer_complete,
        episodegate_skipped,
        episodegate_gift_cash,
        movie_start,
        movie_end,
        scene_discovered,
        dialogue_start,
        dialogue_complete,
        score_continue,
        grinded_badge_req_for_task,
        gameloop_tutorial,
        play_now_next_episode
    }
}
