using Alsanor.UIFramework.Core;
using Alsanor.UIFramework.Utilities;
using Alsanor.JsonUtility;
using Alsanor.HiddenGame.Constants;

using Alsanor.HiddenGame.Setup;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Model.Player;

using Alsanor.HiddenGame.Service.Analytics;
using Alsanor.HiddenGame.Controller.Login;
using Alsanor.Foundation.Services;
using Alsanor.HiddenGame.Service.Audio;
using Alsanor.HiddenGame.Controller.HO;
using Alsanor.HiddenGame.Model;
using Alsanor.Foundation.Json;
using Alsanor.HiddenGame.Network.Communication;
using Alsanor.HiddenGame.Controller.Backgrounds;
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.Foundation.Coroutines;
using Alsanor.HiddenGame.Service.Configuration.KeyValue;
using Alsanor.HiddenGame.View.Background;
using Alsanor.HiddenGame.View.UIComponents;
using Alsanor.UnityFramework;
using Alsanor.HiddenGame.Service.Configuration.Items;
using Alsanor.HiddenGame.View.Reward;
using Alsanor.HiddenGame.View.Progress;
using Alsanor.HiddenGame.Service.Configuration.Promotions;
using Alsanor.HiddenGame.View.CustomPrompt;
using Alsanor.HiddenGame.View.UpdateDialog;
using Alsanor.HiddenGame.View.Tutorial.Events;
using Alsanor.HiddenGame.Service.Configuration.WaterFall;
using Alsanor.HiddenGame.Service.Audio;
using Alsanor.Foundation.AssetManagement.Busses;



namespace Alsanor.HiddenGame.Controller.GlobalMap
{
	/// <summary>
	/// Execute does nothing, so mapping this command to a signal has no effect beyond constructing
	/// it.
	/// </summary>
	public class GlobalMapStartCommand : Command
	{

		public GlobalMapStartCommand ()
		{
		}

		public override void Execute(){
		}
	}
}
