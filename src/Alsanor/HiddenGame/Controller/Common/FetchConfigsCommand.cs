/*
 * Asks the config service to fetch configs, with the fetch mode given by FetchMode.
 */
namespace Alsanor.HiddenGame.Controller.Common
{
	using strange.extensions.command.impl;
	using Alsanor.HiddenGame.Service;
	using Alsanor.HiddenGame.Service.Configuration;

	public class FetchConfigsCommand : Command
    {
        [Inject]
        public IConfigService ConfigService { get; set; }

        /// <summary>
        /// False here; subclasses override it to change the flag passed to FetchConfigs.
        /// </summary>
        protected virtual bool FetchMode
        {
            get {
                return false;
            }
        }

        public override void Execute ()
        {
            ConfigService.FetchConfigs(FetchMode);
        }
    }
}
