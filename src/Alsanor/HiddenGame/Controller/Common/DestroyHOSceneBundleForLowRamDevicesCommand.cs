/*
 * On low-RAM devices, frees the asset bundle of the current hidden-object scene. The bundle is
 * kept when the next immediate task opens that same scene.
 */
namespace Alsanor.HiddenGame.Controller.Common
{
    using System.Linq;
    using UnityEngine;
    using strange.extensions.command.impl;
    using Alsanor.HiddenGame.Android;
	using Alsanor.HiddenGame.Constants;
	using Alsanor.HiddenGame.Model.Player;
	using Alsanor.HiddenGame.Model.Player.Progress;
	using Alsanor.HiddenGame.Model.Player.Setting;
	using Alsanor.HiddenGame.Service;

	public class DestroyHOSceneBundleForLowRamDevicesCommand : Command
    {
        [Inject]
        public GameState GameState { get; set; }

        [Inject]
        public Player Player { get; set; }

        public override void Execute()
        {
            if (AndroidMemoryMonitor.LowRamDevice && GameState.HOGameModel != null && GameState.HOGameModel.Scene.Bundle != null)
            {
                // Keeps the bundle when it is about to be used again, so it does not have to be
                // reloaded.
                if (HasNewImmediateTaskWithSameSceneAsCurrentScene())
                {
                    return;
                }

                AlsanorDebug.Log("Destroying Bundle " + GameState.HOGameModel.Scene.Bundle.name);
                // Unload(true) also unloads assets loaded from the bundle; the reference is then
                // cleared so nothing unloads it twice.
                GameState.HOGameModel.Scene.Bundle.Unload(true);
                Object.Destroy(GameState.HOGameModel.Scene.Bundle);
                GameState.HOGameModel.Scene.Bundle = null;
            }
        }

        bool HasNewImmediateTaskWithSameSceneAsCurrentScene()
        {
            // Only the first open task that starts immediately is compared with the current scene.
            ITask firstImmediateTask = Player.CurrentEpisode.OpenTasks.FirstOrDefault(t => t.StartImmediately);
            if (firstImmediateTask != null)
            {
                return firstImmediateTask.Item == GameState.HOGameModel.Scene;
            }
            return false;
        }
    }
}
