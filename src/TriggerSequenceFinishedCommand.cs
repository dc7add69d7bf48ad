/*
 * Command whose Execute only dispatches the injected TriggerSequenceFinishedSignal, so a command
 * sequence can announce it has reached this step.
 */
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Controller;

public class TriggerSequenceFinishedCommand : Command
{
	public TriggerSequenceFinishedCommand() 
	{
	}

	[Inject]
	public TriggerSequenceFinishedSignal TriggerSequenceFinishedSignal { get; set; }

	public override void Execute()
	{
		TriggerSequenceFinishedSignal.Dispatch();
	}
}
