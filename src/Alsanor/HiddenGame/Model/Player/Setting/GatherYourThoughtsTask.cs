using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Alsanor.HiddenGame.Model.Player.Progress;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
    /// <summary>
    /// [St] triggers a <see cref="Scene"/> in a restricted area of the corresponding <code>Location</code> which will
    /// provide a similar room as in <see cref="TalkToCharacterTask"/> where instead of talking to a NPC there are
    /// images which relate to two items found in the episode
    /// </summary>
    public class GatherYourThoughtsTask : BaseTask<TaskProgress<GatherYourThoughtsTask>, IItem>
    {
        /// <summary>
        /// The setter resolves each frame's Clue from the episode, so Frames must already be filled
        /// before Episode is assigned.
        /// </summary>
        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public override Episode Episode
        {
            get { return base.Episode; }
            set
            {
                base.Episode = value;
                // Frames is never null after construction, but a deserializer that sets it to null
                // would make this loop throw.
                foreach (var frame in Frames)
                {
                    frame.Clue = this.Episode.FindItem<Clue>(frame.ClueId);
                }
            }
        }

        public List<Frame> Frames { get; set; }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public string QuestionLocaKey
        {
            get
            {
                // The key is lowercased. For example, a CompleteId of "Ep1.GYT" gives
                // "ep1.gyt.question".
                return string.Format("{0}.question", CompleteId).ToLower();
            }
        }


        public GatherYourThoughtsTask()
        {
            Frames = new List<Frame>();
            // This task type starts as soon as it becomes available.
            StartImmediately = true;
        }

        /// <summary>
        /// Schema to reference Clue and turn back into spritereference
        /// Key.Frame.0
        /// </summary>
        public string GetFrameLocaKey(int frameIndex)
        {
            // With one frame the key has no index ("x.frame"); with several it does ("x.frame.0",
            // "x.frame.1"). Lowercased either way.
            if(Frames.Count > 1)
            {
                return string.Format("{0}.frame.{1}", CompleteId, frameIndex).ToLower();
            }
            return string.Format("{0}.frame", CompleteId).ToLower();
        }

        /// <summary>
        /// Returns null and logs a warning when the clue id has no icon; an out-of-range frameIndex
        /// throws.
        /// </summary>
        public Sprite GetFrameSprite(int frameIndex)
        {
            if(!Episode.Data.IconsDictionary.ContainsKey(Frames[frameIndex].ClueId))
            {
                AlsanorDebug.LogWarning("GYT Setting / Clue mismatch: ", frameIndex, Frames[frameIndex], Frames[frameIndex].ClueId);
                return null;
            }
            return Episode.Data.IconsDictionary[Frames[frameIndex].ClueId];
        }


        /// <summary>
        /// Schema: Key.selected.taskId
        /// </summary>
        public string GetConclusionLocaKey(string taskId)
        {
            // Unlike the other keys here, this one keeps the case of CompleteId and taskId.
            return string.Format("{0}.selected.{1}", CompleteId, taskId);
        }

        /// <summary>
        /// Frames are references to first frame that includes the information of Clue and what might serve as Sprite
        /// </summary>
        public class Frame
        {
            string _clueId;

            public Frame() { }

            [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
            public Item Clue { get; set; }

            public string ClueId
            {
                get
                {
                    // Once Clue is resolved, its Id wins over the stored id.
                    return Clue != null ? Clue.Id : _clueId;
                }
                set
                {
                    _clueId = value;
                }
            }
        }

    }
}
