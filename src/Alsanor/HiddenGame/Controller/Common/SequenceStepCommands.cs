/*
 * Two commands meant to run as steps of a command sequence. The first aborts the sequence by
 * calling Fail, after switching session tracking off, when no Player binding exists yet or the
 * configuration demands a forced update. The second turns its injected identifier into a full
 * funnel step id: the episode id, plus the task id for task-related steps. It tracks that step if
 * it is listed in FunnelConstants.STEPS. Once the tracked step number reaches the last step, it
 * unbinds itself from TrackFunnelSignal.
 */
using Alsanor.HiddenGame.Setup;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Service;

namespace Alsanor.HiddenGame.Controller.Common
{
    public class StopSequenceIfForceUpdateAvailableCommand : strange.extensions.command.impl.Command
    {
        [Inject]
        public IConfigService ConfigService {
            get;
            set;
        }

        public override void Execute()
        {
            // if HiddenRootContext is already finished (from targetSceneLoadedCallback)
            // but game simulation haven't started, then we don't want to continue the
            // sequence (preloading scene data, HiddenRootController,...)
            if (injectionBinder.GetBinding<Model.Player.Progress.Player>() == null ||
                ConfigService.HasToForceUpdate) {
                Alsanor.Tracking.Tracking.sessionTracker.trackingState = Alsanor.Tracking.SessionTracker.TrackingStateId.TrackingOff;
                Fail();
            }
        }
    }

    public class TrackFunnelCommand : strange.extensions.command.impl.Command
    {
        [Inject]
        public string Identifier {
            get;
            set;
        }

        [Inject]
        public bool TaskRelatedFunnelStep {
            get;
            set;
        }

        [Inject]
        public ITrackingService TrackingService {
            get;
            set;
        }

        [Inject]
        public Model.Player.Progress.Player Player {
            get;
            set;
        }

        public override void Execute()
        {
            if (TaskRelatedFunnelStep)
            {
                // The injected Identifier is overwritten in place. With task id "t3" and
                // Identifier "intro" it becomes "t3.intro", and the next line yields
                // "ep1.t3.intro" for episode "ep1".
                Identifier = string.Format("{0}.{1}",Player.CurrentTask.Id, Identifier);
            }

            string funnelStepIdentifier = string.Format("{0}.{1}", Player.CurrentEpisodeId, Identifier);
            // The match ignores case. An id that is not listed gives -1, and nothing is tracked.
            int funnelStepIndex = FunnelConstants.STEPS.FindIndex (f => f.identifier.EqualsIgnoreCase(funnelStepIdentifier));
            if (funnelStepIndex > -1)
            {
                int num = TrackingService.TrackFunnel (FunnelConstants.STEPS[funnelStepIndex]);
                // When the returned step number is at or beyond the last step's number, the
                // command is unbound from TrackFunnelSignal, so later dispatches of that signal no
                // longer run it.
                if (num >= FunnelConstants.LastStep.number) {
                    commandBinder.Unbind (injectionBinder.GetInstance<TrackFunnelSignal> ());
                }
            }
        }
    }
}
