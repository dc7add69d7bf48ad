/*
 * Applies any updated configurations through the config service.
 */
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Service.Configuration;

namespace Alsanor.HiddenGame.Controller.Common
{
    public class RefreshConfigsCommand : Command
    {
        [Inject]
        public IConfigService ConfigService { get; set; }

        public override void Execute()
        {
            ConfigService.ApplyUpdatedConfigs();
        }
    }
}
