/*
 * Completes a light task the same way CompleteTaskCommand does, except that its MainView is the
 * end-round scene.
 */
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Controller.GameFlow;
using Alsanor.HiddenGame.Model.UI;

namespace Alsanor.HiddenGame.Controller.Task
{
	public class CompleteLightTaskCommand : CompleteTaskCommand
	{
		protected override MainView MainView {
			get { return MainView.EndRoundScene; }
		}
	}
}
