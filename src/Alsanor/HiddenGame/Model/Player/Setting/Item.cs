/*
 * Base class for episode items. It holds a space-free lowercase id, an episode reference and a
 * sprite found on demand. The sprite lookup uses the overridable SpriteId: it tries the episode's
 * icon dictionary first, then the default task icons path under Resources, logging a trace and
 * then a warning as each one misses.
 */
using System;
using DesignByContract;
using LitJson;
using UnityEngine;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
    [Serializable]
    public abstract class Item : IdBased, EpisodeObject, IItem
    {
        private string _id;
        private Sprite _sprite;

        public Item() { }


        public Item(Episode episode) : this()
        {
            Episode = episode;
        }

        public Item(Episode episode, string id) : this(episode)
        {
            Id = id;
        }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public virtual string CompleteId
        {
            get
            {
                // Same "episodeId.itemId" form that tasks use; Episode must be set.
                Check.Require(Episode != null);
                return string.Format("{0}.{1}", Episode.Id, Id);
            }
        }

        public string Id
        {
            get { return _id; }
            set { _id = value == null ? value : value.Replace(" ", string.Empty).ToLower(); }
        }

        protected virtual string SpriteId
        {
            // The default sprite key is the id; Puzzle and Scene override it.
            get { return Id.ToLower(); }
        }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public Episode Episode { get; set; }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public Sprite Sprite
        {
            get
            {
                // A found sprite is cached. A miss leaves the field null, so the whole lookup,
                // logs included, runs again on the next read.
                if (_sprite == null)
                {
                    if (Episode != null && Episode.Data != null && Episode.Data.IconsDictionary != null &&
                        Episode.Data.IconsDictionary.ContainsKey(SpriteId))
                        _sprite = Episode.Data.IconsDictionary[SpriteId];
                    
                    if (_sprite == null)
                    {
                        AlsanorDebug.Trace(String.Format("ItemSprite not found in EpisodeData.IconsDictionary {0}, will " +
                                                       "try to get it from Resources", SpriteId));

                        _sprite = Resources.Load<Sprite>(Constants.DataConstants.GetDefaultTaskIconsPath(SpriteId));
                    }

                    if (_sprite == null)
                        AlsanorDebug.LogWarning("ItemSprite also not found in Resources! Tried to load from " +
                                              "path: " + Constants.DataConstants.GetDefaultTaskIconsPath(SpriteId));
                }

                return _sprite;
            }
            // Assigning a sprite bypasses the lookup entirely.
            set { _sprite = value; }
        }

        public override string ToString()
        {
            return string.Format("{0}: Id={1}", GetType().Name, Id);
        }
    }
}
