/*
 * Creates a crash-marker file when the recorded session end is earlier than the session start,
 * which marks that session as not having been closed.
 */
namespace Alsanor.HiddenGame.Controller.Common
{
    using strange.extensions.command.impl;
    using System;
    using Alsanor.HiddenGame.Constants;
	using Alsanor.HiddenGame.Model.Player.Progress;
	using Alsanor.Services.Utilities;

	public class AddMissingCrashMarkerCommand : Command
    {
        [Inject]
        public Player Player { get; set; }

        public override void Execute()
        {
            DateTime sessionStartTime = AppConstants.GetSessionStart();
            DateTime sessionEndTime = AppConstants.GetSessionEnd();
            if(sessionEndTime < sessionStartTime) {
                // The file name is the session start in ticks, so the same session always maps to
                // the same marker path.
                string crashMarkerPath = AppConstants.CRASH_MARKER_DIR + sessionStartTime.Ticks;
				
				RetryIO.CreateFile(crashMarkerPath);
            }
        }
    }
}
