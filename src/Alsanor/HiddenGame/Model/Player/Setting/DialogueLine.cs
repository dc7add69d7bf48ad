using LitJson;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
    /// <summary>
    /// One line of a dialogue: the four speaker slots (left to right), who talks, an optional
    /// clue picture and an optional choice the player has to make.
    /// </summary>
    public class DialogueLine
    {
        /// <summary>
        /// The answers of a choice are localised as "ChoiceType.{choice}.A" and ".B".
        /// </summary>
        public enum ChoiceType
        {
            None,
            DiplomaticVsForceful
        }

        public Speaker[] Speakers = new Speaker[4];

        /// <summary>
        /// Slot of the talking speaker; -1 when nobody on screen talks.
        /// </summary>
        public int ActiveSpeakerIndex = -1;

        public string Clue;

        public ChoiceType Choice;

        /// <summary>
        /// The option (without episode id) the player must have chosen for this line to show.
        /// </summary>
        public string ShowOnlyInCaseOfOption;

        public DialogueEffect playEffect;

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public Speaker ActiveSpeaker
        {
            get
            {
                return Speakers != null && ActiveSpeakerIndex >= 0 && ActiveSpeakerIndex < Speakers.Length
                    ? Speakers[ActiveSpeakerIndex] : null;
            }
        }
    }
}
