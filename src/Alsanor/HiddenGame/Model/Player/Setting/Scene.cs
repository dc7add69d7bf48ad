/*
 * Models a playable scene item: its progress created on demand, its energy cost and hidden-object
 * count by mastery, and a sprite key shared by variants of the same base scene. It also answers
 * queries over the episode: whether this is the first or last scene, and which clues are to be
 * found in it. Most values are recomputed from Progress and Episode on each read rather than
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model.Player.Progress;
using UnityEngine;

using System.Text.RegularExpressions;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
    public class Scene : Item, IdBased, EpisodeObject, IItem
    {
        private SceneProgress _progress;

        public int MaxPossibleMastery = 8;

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public AssetBundle Bundle;

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public int[] MasteryScoreRequirements;

        public Scene() : base() { }
        public Scene(Episode episode) : base(episode) { }
        public Scene(Episode episode, string id) : base(episode, id) { }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public SceneProgress Progress
        {
            get
            {
                // Created on first read and bound to this scene; an assigned value is also
                // re-bound to this scene.
                if (_progress == null)
                    _progress = new SceneProgress(this);
                return _progress;
            }
            set
            {
                _progress = value;

                if (_progress != null)
                    _progress.Scene = this;
            }
        }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public int Number
        {
            // Takes the id's last character as the number, so "scene3" gives 3.
            get { return int.Parse(Id.Substring(Id.Length - 1)); }
        }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public int EnergyCost
        {
            // Entry costs 10 energy until mastery reaches MaxPossibleMastery, 8 by default, and 5
            // after that.
            get { return (Progress.Mastery < MaxPossibleMastery) ? 10 : 5; }
        }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        protected override string SpriteId
        {
            get
            {
                // Collapses variants to a base wallpaper key: "scene2_night" yields "scene2". Ids
                // without "scene" followed by a digit from 1 to 5 use their own id.
                Match m = Regex.Match(Id, "(?<sceneId>scene[1-5]{1})");
                string wallpaperId = m.Value;
                
                if(!string.IsNullOrEmpty(wallpaperId))
                   return wallpaperId.ToLower();

                return Id.ToLower();
            }
        }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public bool Playable
        {
            get { return Progress.Discovered && !Progress.Disabled; }
        }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public bool IsLastScene
        {
            get
            {
                // The last scene is the playable one with the greatest id in sort order. For
                // example, with scene1 and scene2 playable it is scene2, and when no scene is
                // playable every scene returns false.
                Scene replayableScene = Episode
                    .FindAllItems<Scene>().Where(s => s.Playable)
                    .OrderByDescending(s => s.Id).FirstOrDefault();

                return (this == replayableScene);
            }
        }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public bool IsFirstScene
        {
            get
            {
                // Unlike IsLastScene, this ignores playability and takes the smallest id among all
                // scenes.
                Scene replayableScene = Episode.FindAllItems<Scene>().OrderBy(s => s.Id).FirstOrDefault();
                return (this == replayableScene);
            }
        }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public int HiddenObjectsToFind
        {
            // Mastery indexes the per-mastery table directly, so it must stay within that table's
            // bounds.
            get { return HOConstants.HO_ITEMS_TO_FIND_PER_MASTERY[Progress.Mastery]; }
        }
        
        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public IEnumerable<Clue> Clues
        {
            get {
                // Gathers the clues of every FindClueInSceneTask whose item is this scene; the
                // query runs again on each enumeration.
                return
                    from t in this.Episode.Tasks
                    where t is FindClueInSceneTask && t.Item == this
                    from clue in ((FindClueInSceneTask) t).CluesToFind
                    select clue; }
        }
       
    }
}
