/*
 * Asks SbsAdminTool to update its command list inside a promise, and keeps this command retained
 * until the result arrives on the main thread.
 */
using Alsanor.Services.KeyValueStore;

namespace Alsanor.HiddenGame.Controller.SbsCommands
{
    public class UpdateSbsCommandListCommand : strange.extensions.command.impl.Command
    {
        public override void Execute()
        {
            Retain();
            var command = Promises.Promise.WithAction(SbsAdminTool.UpdateCommandList);
            command.QueueOnMainThread((result) =>
            {
                Release();
            });
        }
    }
}
