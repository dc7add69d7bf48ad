/*
 * Applies numeric admin commands straight to the player's fields. ProcessCommand maps the command
 * name onto SbsCommandType and reads the first argument as an int. It then sets or adds that value
 * to cash, energy, max energy or the daily reward day. A false result leaves the command pending
 * for another processor.
 */
using System;
using Alsanor.HiddenGame.Controller.SbsCommands;
using Alsanor.Services.KeyValueStore;

namespace Alsanor.HiddenGame.Controller
{
	/// <summary>
	/// Applies the admin commands that change the player's items directly to the player, without
	/// popups. Other commands are left pending for other processors.
	/// </summary>
	public class AACommandProcessor : ICommandProcessor
	{
		private readonly Model.Player.Progress.Player _player;

		public AACommandProcessor(Model.Player.Progress.Player player)
		{
			_player = player;
		}

		public bool ProcessCommand(SbsCommand command)
		{
			SbsCommandType type;
			// Commands with no arguments, or with a name outside SbsCommandType, are refused
			// before args[0] is read.
			if (command.args == null || command.args.Length == 0 || !Enum.TryParse(command.name, out type))
			{
				return false;
			}

			int amount = Convert.ToInt32(command.args[0]);
			switch (type)
			{
				case SbsCommandType.SetCash:
					_player.Cash = amount;
					return true;
				case SbsCommandType.AddCash:
					_player.Cash += amount;
					return true;
				case SbsCommandType.SetEnergy:
					_player.Energy = amount;
					return true;
				case SbsCommandType.AddEnergy:
					_player.Energy += amount;
					return true;
				case SbsCommandType.SetMaxEnergy:
					_player.MaxEnergy = amount;
					return true;
				case SbsCommandType.SetDailyRewardDelta:
					// Moves the last claimed day by amount and floors it at 0: day 3 with -5 gives
					// 0, and day 3 with 2 gives 5.
					_player.DailyRewardLastClaimedDay = Math.Max(0, _player.DailyRewardLastClaimedDay + amount);
					return true;
				default:
					return false;
			}
		}
	}
}
