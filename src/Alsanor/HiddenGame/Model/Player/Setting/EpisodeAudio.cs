using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
    /// <summary>
    /// Names of the music clips an episode plays on its map, in its rounds and in its puzzles.
    /// </summary>
    public class EpisodeAudio
    {
        public string EpisodeMapMusicName;
        public List<string> HOSceneMusicNames = new List<string>();
        public List<string> PuzzleSceneMusicNames = new List<string>();

        /// <summary>
        /// Every clip the episode needs, each once.
        /// </summary>
        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public List<string> AllMusicNames
        {
            get
            {
                return new[] { EpisodeMapMusicName }
                    .Concat(HOSceneMusicNames ?? new List<string>())
                    .Concat(PuzzleSceneMusicNames ?? new List<string>())
                    .Where(name => !string.IsNullOrEmpty(name))
                    .Distinct()
                    .ToList();
            }
        }
    }
}
