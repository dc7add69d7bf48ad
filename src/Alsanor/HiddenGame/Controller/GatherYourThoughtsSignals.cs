/*
 * Declares the gather-your-thoughts signals: scene init passes its GatherYourThoughtsTask, start
 * and end pass nothing, and follow-up selection passes one ITask plus a sequence of ITask.
 */
using System.Collections.Generic;

using Alsanor.HiddenGame.Model.Player.Setting;

using strange.extensions.signal.impl;

namespace Alsanor.HiddenGame.Controller
{
	public class InitGatherYourThoughtsSceneSignal : Signal<GatherYourThoughtsTask>
	{
		
	}
	
	public class GatherYourThoughtsStartGameSignal : Signal
	{
	}

	public class GatherYourThoughtsEndGameSignal : Signal
	{
	}

	public class SelectGatherYourThoughtsFollowUpTaskSignal : Signal<ITask, IEnumerable<ITask>>
	{
	}
}
