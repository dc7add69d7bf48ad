/*
 * Guards a command sequence on the injected context's type: if it is not TContext the command
 * fails and the sequence stops, otherwise the sequence continues. The two subclasses fix the type
 * to the episode-gate and end-scene contexts.
 */
using Alsanor.HiddenGame.Setup;

namespace Alsanor.HiddenGame.Controller.Tutorial
{
    public abstract class CheckTutorialContextCommand<TContext> : strange.extensions.command.impl.Command  where TContext : HiddenBaseContext
    {
        [Inject]
        public HiddenBaseContext Context { get; set; }

        public override void Execute()
        {
            if (!(Context is TContext))
            {
                Fail();
            }
        }
    }

    public class CheckEpisodeGateContextCommand : CheckTutorialContextCommand<EpisodeGateSceneContext>
    {
    }

    public class CheckEndRoundContextCommand : CheckTutorialContextCommand<EndSceneContext>
    {
    }
}
