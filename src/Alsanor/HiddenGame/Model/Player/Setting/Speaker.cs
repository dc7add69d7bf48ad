using LitJson;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
    /// <summary>
    /// A character standing in one slot of a dialogue line, with the mood it shows.
    /// </summary>
    public class Speaker
    {
        /// <summary>
        /// Lower-cased, the names are the sprite names of a character's moods; an unknown mood
        /// reads as the first one.
        /// </summary>
        public enum MoodType
        {
            Neutral,
            Happy,
            Sad,
            Angry,
            Surprised,
            Worried,
            Thinking
        }

        public string Id;

        public MoodType Mood;

        /// <summary>
        /// Set when the dialogue is prepared: a speaker on the side that is not talking turns its
        /// back.
        /// </summary>
        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public bool showBack;
    }
}
