using strange.extensions.command.impl;

namespace Alsanor.HiddenGame.Controller.GatherYourThoughts
{
	public class GatherYourThoughtsPlayGameCommand : Command
	{
		public GatherYourThoughtsPlayGameCommand ()
		{
		}

		[Inject]
		public GatherYourThoughtsStartGameSignal GatherYourThoughtsStartGameSignal { get; set; }
		[Inject]
		public GatherYourThoughtsEndGameSignal GatherYourThoughtsEndGameSignal { get; set; }

		public override void Execute ()
		{
			// the commands ends always when the context exits, so we have to wait for the ending signal
			Retain();

			GatherYourThoughtsStartGameSignal.Dispatch ();
		
			// Listener is added after the start dispatch, so an end signal raised synchronously
			// during start would not be seen.
			GatherYourThoughtsEndGameSignal.AddListener (HandleGatherYourThoughtsEndGameSignal); 
		}

		private void HandleGatherYourThoughtsEndGameSignal()
		{
			GatherYourThoughtsEndGameSignal.RemoveListener (HandleGatherYourThoughtsEndGameSignal); 

			Release ();
		}
			
	}
}
