using System.Collections.Generic;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
    /// <summary>
    /// A conversation shown before or after a task. Id is "{task CompleteId}.dialogue_start" or
    /// ".dialogue_complete"; Background is a scene id or the name of a dialogue background.
    /// </summary>
    public class Dialogue
    {
        private static readonly string[] OPTION_NAMES = { "A", "B" };

        private List<DialogueLine> _lines = new List<DialogueLine>();

        public string Id { get; set; }

        public string Background { get; set; }

        public List<DialogueLine> Lines
        {
            get { return _lines; }
            set { _lines = value ?? new List<DialogueLine>(); }
        }

        /// <summary>
        /// The choice recorded for an option, e.g. "oberon_part1.find_letter.dialogue_start.B".
        /// Lines whose ShowOnlyInCaseOfOption is "find_letter.dialogue_start.B" show after it.
        /// </summary>
        public string GetOptionFormat(int optionIndex)
        {
            string option = optionIndex >= 0 && optionIndex < OPTION_NAMES.Length
                ? OPTION_NAMES[optionIndex] : optionIndex.ToString();
            return string.Format("{0}.{1}", Id, option);
        }

        /// <summary>
        /// The localisation sheet numbers the rows of a key with several lines ("key.0", "key.1");
        /// a single line keeps the plain key.
        /// </summary>
        public string GetLineLocaKey(int lineIndex)
        {
            return Lines.Count > 1 ? string.Format("{0}.{1}", Id, lineIndex) : Id;
        }
    }
}
