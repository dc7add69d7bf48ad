/*
 * Command that starts a task. It makes the injected task current, fills in or adjusts its rewards
 * and resets TaskState to before_start_dialogue. It then dispatches a TryDoTaskSignal looked up
 * under the task's runtime type, so each task class can have its own binding.
 */
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Service.Configuration;

using strange.extensions.command.impl;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.Services.ErrorAnalytics;

namespace Alsanor.HiddenGame.Controller.Task
{
	public class ProcessTaskCommand : Command
	{
		public ProcessTaskCommand()
		{
		}

		[Inject]
		public ITask Task {
			get;
			set;
		}

		[Inject]
		public Player Player {
			get;
			set;
		}

		[Inject]
		public GameState GameState {
			get;
			set;
		}

		[Inject]
		public GenericConfigurationManager GenericConfigurationManager {
			get;
			set;
		}

		public override void Execute()
		{
			Player.CurrentTask = Task;

			SetupTaskRewards();

			GameState.TaskState = TaskState.before_start_dialogue;

			ErrorAnalytics.AddBreadcrumb("Trying to start task: " + Task.Id);
			// The task's concrete Type is the binding name, so a TryDoTaskSignal must be bound
			// under each task type that can reach this command.
			TryDoTaskSignal signal = injectionBinder.GetInstance<TryDoTaskSignal>(Task.GetType());
			signal.Dispatch(Task);
		}

		void SetupTaskRewards()
		{
			if (Task.Rewards.IsNullOrEmptyCollection()) {
				// TaskRewards are Standardrewards (defined in GenericConfiguration)  
				Task.Rewards = GenericConfigurationManager.StandardTaskRewards;
			} else {
				// Conditional Refill
                int conditionalRefillIndex = Task.Rewards.FindIndex(r => r.Type == PlayerItem.ConditionalEnergyRefill);

				// FindIndex returns only the first match, so a second ConditionalEnergyRefill
				// entry in the same list stays unchanged.
				if (conditionalRefillIndex >= 0) {
					SwapConditionalRefillReward(conditionalRefillIndex);
				}
			}
		}

		/// <summary>
		/// Example: with MaxEnergyForRefill 20, an energy of 25 gets a random reward from
		/// RandomTaskRewards, while an energy of 20 or less gets one EnergyRefill.
		/// </summary>
		void SwapConditionalRefillReward(int conditionalRefillIndex)
		{
			if (Player.Energy > GenericConfigurationManager.MaxEnergyForRefill) {
				// The list entry is replaced in place, so the swapped reward stays on the task
				// object for CompleteTaskCommand to grant.
				Task.Rewards[conditionalRefillIndex] = GenericConfigurationManager.RandomTaskRewards.RandomElement();
			} else {
				Task.Rewards[conditionalRefillIndex] = new Reward(PlayerItem.EnergyRefill, 1);
			}
		}
	}
}
