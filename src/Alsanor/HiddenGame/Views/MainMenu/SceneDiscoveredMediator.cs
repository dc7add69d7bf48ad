/*
 * Links the scene-discovered popup to the app's signals. ShowSceneDiscoveredSignal opens the view
 * for a scene. When the view reports that its animation finished, a funnel event named "<scene
 * id>.scene_discovered" is tracked and the next main menu animation is requested.
 */
#region using_directives

using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.Player.Setting;
using strange.extensions.mediation.impl;

#endregion

namespace Alsanor.HiddenGame.Views.MainMenu
{
    public class SceneDiscoveredMediator : Mediator
    {
        /// <summary>
        /// Remembered from the last show request so the completion handler can name the scene; it
        /// stays null until ShowSceneDiscoveredView has run.
        /// </summary>
        private Scene _scene;

        [Inject]
        public SceneDiscoveredView View { get; set; }

        [Inject]
        public ShowSceneDiscoveredSignal ShowSceneDiscoveredSignal { get; set; }

        [Inject]
        public ShowNextMainMenuAnimationSignal ShowNextMainMenuAnimationSignal { get; set; }

        [Inject]
        public TrackFunnelSignal TrackFunnelSignal { get; set; }

        public override void OnRegister()
        {
            ShowSceneDiscoveredSignal.AddListener(ShowSceneDiscoveredView);
            View.AnimationCompletedSignal.AddListener(SceneDiscoveredAnimationComplete);
        }

        public override void OnRemove()
        {
            ShowSceneDiscoveredSignal.RemoveListener(ShowSceneDiscoveredView);
            View.AnimationCompletedSignal.RemoveListener(SceneDiscoveredAnimationComplete);
        }

        void ShowSceneDiscoveredView(Scene scene)
        {
            _scene = scene;
            View.ShowView(scene);
        }

        void SceneDiscoveredAnimationComplete()
        {
            TrackFunnelSignal.Dispatch(string.Format("{0}.{1}", _scene.Id, FunnelType.scene_discovered), false);
            ShowNextMainMenuAnimationSignal.Dispatch();
        }
    }
}
