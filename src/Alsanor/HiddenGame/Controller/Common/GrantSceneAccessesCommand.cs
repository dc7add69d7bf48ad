/*
 * Applies a list of scene access changes to the scenes they name. Locking or unlocking toggles the
 * scene's Disabled flag and queues the scene once in GameState for a status update. Expanding or
 * contracting only toggles Expanded, with no status update. Other access types are ignored,
 * access.Value is only traced, and nothing is saved here.
 */
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Setting;
using System.Collections.Generic;
using strange.extensions.command.impl;

namespace Alsanor.HiddenGame.Controller.Common
{
    public class GrantSceneAccessesCommand : Command
    {
        [Inject]
        public List<SceneAccess> SceneAccesses { get; set; }

        [Inject]
        public GameState GameState { get; set; }

        public override void Execute()
        {
            foreach (var access in SceneAccesses)
            {
                AlsanorDebug.Trace(string.Format("Granting {0} to {1} with value {2}", access.Type, access.Scene.Id, access.Value));
                switch (access.Type)
                {
                    case AccessType.SceneLock:
                        access.Scene.Progress.Disabled = true;
                        // AddIfNotAlreadyPresent keeps a scene from being queued twice when
                        // several accesses name it.
                        GameState.ShowStatusUpdateForScenes.AddIfNotAlreadyPresent(access.Scene);
                        break;
                    case AccessType.SceneUnlock:
                        access.Scene.Progress.Disabled = false;
                        GameState.ShowStatusUpdateForScenes.AddIfNotAlreadyPresent(access.Scene);
                        break;
                    case AccessType.SceneExpansion:
                        access.Scene.Progress.Expanded = true;
                        break;
                    case AccessType.SceneContraction:
                        access.Scene.Progress.Expanded = false;
                        break;
                }
            }
        }
    }
}
