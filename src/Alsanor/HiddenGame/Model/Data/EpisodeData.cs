/*
 * Asset holding an episode's icons and map data. Icons are found by name through a
 * case-insensitive dictionary that is built on first use and reset by SetIcons and Clear.
 * EpisodeMapData pairs the map sprite with the positions of its scene buttons.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Alsanor.HiddenGame.Model.Data
{
    public class EpisodeData : ScriptableObject
    {
        [SerializeField]
        private List<Sprite> _icons = new List<Sprite>();
        public EpisodeMapData EpisodeMapData;

        private Dictionary<string, Sprite> _iconsDictionary;

        public void SetIcons(List<Sprite> icons)
        {
            _icons = icons;
            // Clearing the cache makes the next IconsDictionary read rebuild from the new list.
            _iconsDictionary = null;
        }

        public Dictionary<string, Sprite> IconsDictionary
        {
            get
            {
                if (_iconsDictionary == null)
                {
                    _iconsDictionary = new Dictionary<string, Sprite>(System.StringComparer.OrdinalIgnoreCase);
                    // Null icons are skipped; when names match ignoring case, the last one is
                    // kept.
                    foreach (Sprite icon in _icons.Where(i => i != null))
                    {
                        _iconsDictionary[icon.name] = icon;
                    }
                }
                return _iconsDictionary;
            }
        }

        /// <summary>
        /// Drops the cached lookup and passes every icon in the list to DestroyAsset; the list
        /// itself keeps its entries.
        /// </summary>
        public void Clear()
        {
            _iconsDictionary = null;
            foreach (Sprite icon in _icons)
            {
                icon.DestroyAsset();
            }
        }
    }

    [System.Serializable]
    public class EpisodeMapData
    {
        public Sprite map;
        public Vector2[] sceneButtonPositions;

        public EpisodeMapData()
        {
        }

        public EpisodeMapData(Sprite mapSprite, Vector2[] sceneButtonPositions)
        {
            map = mapSprite;
            // Stores the caller's array reference, since assigning an array does not copy it.
            this.sceneButtonPositions = sceneButtonPositions;
        }
    }
}
