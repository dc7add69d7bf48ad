/*
 * Records the session end time on a new background thread, so the caller does not wait on the
 * write. Then, without waiting for that thread, it resets the player's asked-for-rating flag for
 * the next session.
 */
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.Threadsafe;

using System.Threading;

public class PersistSessionEndCommand : Command
{
	[Inject]
	public Player Player { get; set; }

	public override void Execute() {
		new Thread(()=>{
			AppConstants.SetSessionEnd(Time.UtcNow());
		}).Start();
		Player.AskedForRatingInSession = false;
	}
}
