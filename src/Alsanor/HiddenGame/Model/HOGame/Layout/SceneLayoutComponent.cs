using UnityEngine;

namespace Alsanor.HiddenGame.Model.HOGame.Layout
{
    /// <summary>
    /// Sits on the scene's HO_SCENE_ROOT object and carries its layout.
    /// </summary>
    public class SceneLayoutComponent : MonoBehaviour
    {
        public SceneLayout sceneLayout;
    }
}
