/*
 * Defines the ordered funnel step list, where each step pairs a dotted identifier with a number,
 * plus a few shortcuts into that list. Identifiers chain episode, task and event names with dots,
 * and the numbers leave gaps between neighbouring steps. INIT_START, INIT_DONE and LastStep read
 * the list by position, so they depend on its order. BEFORE_GAME_LOOP_TUTORIAL_STEP is a separate
 * plain number that happens to equal one step's number. FunnelStep is the simple holder used for
 * every entry.
 */
using System.Collections.Generic;

namespace Alsanor.HiddenGame.Constants
{
	/// <summary>
	/// Step numbers are neither unique nor strictly rising. 552 and 555 each appear twice: once for
	/// the asemble_letter steps built with true, and once for examine_vines. In list order, 555 is
	/// followed by 552. Code that maps numbers back to steps must allow for this.
	/// </summary>
	public class FunnelConstants
	{
		// NOTE: Keep this in sync with the funnel defined in the metrics document.
		// NOTE#2: you should basically never change the order of these steps. 
		//         You always should add a new step, and increase the numbers of the above entries. Because then, the old entry stays valid in production and we only add new data from the zone where you add the new steps!
		public static readonly List<FunnelStep> STEPS = new List<FunnelStep>
		{
			new FunnelStep("init_start", 01),
			new FunnelStep("init_done", 10),
			new FunnelStep("oberon_part1.intro.movie_start", 20),
			new FunnelStep("oberon_part1.intro.movie_end", 30),

			new FunnelStep("oberon_part1.find_vine.dialogue_start.1", 40),
			new FunnelStep("oberon_part1.find_vine.dialogue_start.2", 50),
			new FunnelStep("oberon_part1.find_vine.dialogue_start.3", 60),

			new FunnelStep("oberon_part1.find_vine.scene1.item_found.1", 90),
			new FunnelStep("oberon_part1.find_vine.scene1.item_found.2", 100),
			new FunnelStep("oberon_part1.find_vine.scene1.item_found.3", 110),
			new FunnelStep("oberon_part1.find_vine.scene1.item_found.4", 120),
			new FunnelStep("oberon_part1.find_vine.scene1.item_found.5", 130),
			new FunnelStep("oberon_part1.find_vine.scene1.item_found.6", 140),

			new FunnelStep("oberon_part1.find_vine.dialogue_complete.1", 150),
			new FunnelStep("oberon_part1.find_vine.dialogue_complete.2", 160),

			new FunnelStep("oberon_part1.follow_blood.task_start", 200),
			new FunnelStep("oberon_part1.follow_blood.dialogue_start.1", 202),
			new FunnelStep("oberon_part1.follow_blood.dialogue_start.2", 204),
			new FunnelStep("oberon_part1.follow_blood.dialogue_complete.1", 210),
			new FunnelStep("oberon_part1.follow_blood.dialogue_complete.2", 220),
			new FunnelStep("oberon_part1.follow_blood.dialogue_complete.3", 230),
			new FunnelStep("oberon_part1.find_blood.task_start", 290),
			new FunnelStep("oberon_part1.follow_trail.timer_started", 320),
			new FunnelStep("oberon_part1.follow_trail.task_start", 330),
			new FunnelStep("oberon_part1.find_corpse.task_start", 350),
			new FunnelStep("oberon_part1.examine_corpse.task_start", 360),
			new FunnelStep("oberon_part1.find_bandages.task_start", 370),
			new FunnelStep("oberon_part1.treat_wounds.task_start", 380),
			new FunnelStep("oberon_part1.defend_yourself.task_start", 390),
			new FunnelStep("oberon_part1.defend_yourself.puzzle_tutorial_start", 400),
			new FunnelStep("oberon_part1.defend_yourself.puzzle_start", 410),
			new FunnelStep("oberon_part1.outro.movie_start", 430),

			new FunnelStep("oberon_part1.play_now_next_episode", 464),

			//part2
			new FunnelStep("oberon_part2.intro.movie_start", 466),

			//scene1
			new FunnelStep("oberon_part2.find_vines.dialogue_start.1", 468),
			new FunnelStep("oberon_part2.find_vines.scene1.item_found.1", 470),
			new FunnelStep("oberon_part2.find_vines.task_complete", 480),
			new FunnelStep("oberon_part2.find_vines.score_continue", 490),
			new FunnelStep("oberon_part2.asemble_letter.task_start", 500, true),
			new FunnelStep("oberon_part2.asemble_letter.puzzle_tutorial_start", 510, true),
			new FunnelStep("oberon_part2.asemble_letter.puzzle_start", 520, true),
			new FunnelStep("oberon_part2.asemble_letter.puzzle_complete", 530, true),
			new FunnelStep("oberon_part2.asemble_letter.task_complete", 540, true),
			new FunnelStep("oberon_part2.asemble_letter.score_continue", 550, true),
			new FunnelStep("oberon_part2.asemble_letter.gameloop_tutorial", 552, true),
			new FunnelStep("oberon_part2.asemble_letter.grinded_badge_req_for_task", 555, true),
			new FunnelStep("oberon_part2.examine_vines.gameloop_tutorial", 552),
			new FunnelStep("oberon_part2.examine_vines.grinded_badge_req_for_task", 555),
			new FunnelStep("oberon_part2.examine_vines.task_start", 560),
			new FunnelStep("oberon_part2.examine_vines.task_complete", 570),
			new FunnelStep("oberon_part2.examine_vines.score_continue", 580),

			//scene2
			new FunnelStep("oberon_part2.scene2.scene_discovered", 590),
			new FunnelStep("oberon_part2.find_flowers.task_start", 600),
			new FunnelStep("oberon_part2.find_flowers.task_complete", 610),
			new FunnelStep("oberon_part2.find_flowers.score_continue", 620),

			//scene3
			new FunnelStep("oberon_part2.find_cybil2.timer_started", 630),
			new FunnelStep("oberon_part2.find_cybil2.timer_complete", 640),
			new FunnelStep("oberon_part2.find_cybil2.task_complete", 650),
			new FunnelStep("oberon_part2.find_cybil2.score_continue", 660),
			new FunnelStep("oberon_part2.find_cybil.task_start", 670),
			new FunnelStep("oberon_part2.find_cybil.task_complete", 680),
			new FunnelStep("oberon_part2.find_cybil.score_continue", 690),

			//scene4
			new FunnelStep("oberon_part2.read_letter.task_start", 700),
			new FunnelStep("oberon_part2.read_letter.task_complete", 710),
			new FunnelStep("oberon_part2.read_letter.score_continue", 720),
			new FunnelStep("oberon_part2.unlock_door.task_start", 730),
			new FunnelStep("oberon_part2.unlock_door.puzzle_tutorial_start", 740),
			new FunnelStep("oberon_part2.unlock_door.puzzle_start", 750),
			new FunnelStep("oberon_part2.unlock_door.puzzle_complete", 760),
			new FunnelStep("oberon_part2.unlock_door.task_complete", 770),
			new FunnelStep("oberon_part2.unlock_door.score_continue", 780),

			//scene5
			new FunnelStep("oberon_part2.find_corpse.task_start", 790),
			new FunnelStep("oberon_part2.find_corpse.task_complete", 800),
			new FunnelStep("oberon_part2.find_corpse.score_continue", 810),
			new FunnelStep("oberon_part2.examine_corpse.task_start", 820),
			new FunnelStep("oberon_part2.examine_corpse.task_complete", 830),
			new FunnelStep("oberon_part2.find_vanity.task_start", 840),
			new FunnelStep("oberon_part2.find_vanity.task_complete", 850),
			new FunnelStep("oberon_part2.find_vanity.score_continue", 860),
			new FunnelStep("oberon_part2.examine_vanity.task_start", 870),
			new FunnelStep("oberon_part2.examine_vanity.task_complete", 880),
			new FunnelStep("oberon_part2.examine_vanity.score_continue", 890),
			new FunnelStep("oberon_part2.gather_your_thoughts.timer_started", 900),
			new FunnelStep("oberon_part2.gather_your_thoughts.task_start", 910),
			new FunnelStep("oberon_part2.gather_your_thoughts.task_complete", 920),
			new FunnelStep("oberon_part2.gather_your_thoughts.score_continue", 930),
			new FunnelStep("oberon_part2.find_dress.task_start", 940),
			new FunnelStep("oberon_part2.find_dress.task_complete", 950),
			new FunnelStep("oberon_part2.find_dress.score_continue", 960),

			new FunnelStep("oberon_part2.2nd_sight_ability.task_start", 970),
			new FunnelStep("oberon_part2.2nd_sight_ability.puzzle_tutorial_start", 980),
			new FunnelStep("oberon_part2.2nd_sight_ability.puzzle_start", 990),
			new FunnelStep("oberon_part2.2nd_sight_ability.puzzle_complete", 1000),
			new FunnelStep("oberon_part2.2nd_sight_ability.task_complete", 1010),
			new FunnelStep("oberon_part2.2nd_sight_ability.score_continue", 1020),

			new FunnelStep("oberon_part2.save_wanda.task_start", 1030),
			new FunnelStep("oberon_part2.save_wanda.movie_start", 1040),
			new FunnelStep("oberon_part2.save_wanda.movie_end", 1050),
			new FunnelStep("oberon_part2.save_wanda.task_complete", 1060),
			new FunnelStep("oberon_part2.save_wanda.score_continue", 1070),
			new FunnelStep("oberon_part2.episodegate_gift_cash", 1072),
			new FunnelStep("oberon_part2.the_heist.episodegate_skipped", 1075),

			//new episode
			new FunnelStep("the_heist.find_clothes.movie_start", 1080)

			// whenever you extend the number of steps, you have to increase the other hard coded numbers. Either in this list or further down below.
		};

		/// <summary>
		/// STEPS is declared above, so static initialization fills it first. Index 0 is
		/// ("init_start", 1). Inserting a step before it changes what this field holds.
		/// </summary>
		public static FunnelStep INIT_START = STEPS[0];
		/// <summary>
		/// Index 1, which in the list as written is ("init_done", 10).
		/// </summary>
		public static FunnelStep INIT_DONE = STEPS[1];

		/// <summary>
		/// Equals the number of oberon_part2.find_vines.score_continue but is not linked to that
		/// entry. Renumbering the list leaves this at 490.
		/// </summary>
		public static int BEFORE_GAME_LOOP_TUTORIAL_STEP = 490;

		/// <summary>
		/// The last entry by position, which in the list as written is
		/// ("the_heist.find_clothes.movie_start", 1080). Appending a step makes that step the new
		/// LastStep.
		/// </summary>
		public static FunnelStep LastStep
		{
			// An empty STEPS list would make this index -1 and throw.
			get { return STEPS[STEPS.Count - 1]; }
		}
	}

	/// <summary>
	/// The fields are public, so the instances held in STEPS are shared and any edit to them is
	/// seen by every reader of the list.
	/// </summary>
	public class FunnelStep
	{
		public string identifier;
		public int number;
		/// <summary>
		/// Set only through the three-argument constructor and false otherwise. In STEPS it is true
		/// only for the asemble_letter steps.
		/// </summary>
		public bool trackEvenWhenAlreadyPastStep;

		/// <summary>
		/// Leaves identifier null, number 0 and the flag false.
		/// </summary>
		public FunnelStep()
		{
		}

		public FunnelStep(string identifier, int number)
		{
			this.identifier = identifier;
			this.number = number;
		}

		/// <summary>
		/// Chains to the two-argument constructor first, then sets the flag.
		/// </summary>
		public FunnelStep(string identifier, int number, bool trackEvenWhenAlreadyPastStep)
			: this(identifier, number)
		{
			this.trackEvenWhenAlreadyPastStep = trackEvenWhenAlreadyPastStep;
		}
	}
}
