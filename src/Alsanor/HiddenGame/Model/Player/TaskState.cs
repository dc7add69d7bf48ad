/*
 * Points in a task's life relative to its start and complete dialogues.
 */
namespace Alsanor.HiddenGame.Model.Player
{
	public enum TaskState
	{
		before_start_dialogue,
		after_start_dialogue,
		before_complete_dialogue,
		after_complete_dialogue
	}
}
