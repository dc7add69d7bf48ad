using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Alsanor.HiddenGame.Model.HOGame.Layout
{
    /// <summary>
    /// Background art of a scene, loaded from its own bundle and named "episodeId.sceneId".
    /// Blocker layers cover the parts of the scene that are not yet expanded.
    /// </summary>
    public class SceneBackground : ScriptableObject
    {
        public string SceneId;
        public List<LayerSprite> BackgroundLayerSprites = new List<LayerSprite>();
        public List<LayerSprite> BlockerLayerSprites = new List<LayerSprite>();

        public IEnumerable<LayerSprite> AllSprites
        {
            get { return BackgroundLayerSprites.Concat(BlockerLayerSprites); }
        }

        /// <summary>
        /// "oberon_part1.scene2" gives "scene2".
        /// </summary>
        public string GetSceneIdWithoutEpisodeId()
        {
            return SceneId.Substring(SceneId.LastIndexOf('.') + 1);
        }

        /// <summary>
        /// The background layers alone decide the size; blockers lie within them.
        /// </summary>
        public Vector2 GetSize()
        {
            return BackgroundLayerSprites.GetSize();
        }
    }
}
