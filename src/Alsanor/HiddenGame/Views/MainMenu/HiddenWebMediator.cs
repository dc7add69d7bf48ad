using strange.extensions.mediation.impl;
using Alsanor.HiddenGame.Controller;

namespace Alsanor.HiddenGame.Views.MainMenu
{
	/// <summary>
	/// Opens the web view on the support page requested through ShowSupportViewSignal.
	/// </summary>
	public class HiddenWebMediator : Mediator
	{
		[Inject]
		public HiddenWebView View { get; set; }

		[Inject]
		public ShowSupportViewSignal ShowSupportViewSignal { get; set; }

		public override void OnRegister()
		{
			ShowSupportViewSignal.AddListener(View.LoadPageAndShowWhenDone);
		}

		public override void OnRemove()
		{
			ShowSupportViewSignal.RemoveListener(View.LoadPageAndShowWhenDone);
		}
	}
}
