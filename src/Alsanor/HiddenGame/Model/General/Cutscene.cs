using System.Collections.Generic;
using Alsanor.HiddenGame.Model.Player;

namespace Alsanor.HiddenGame.Model.General
{
    /// <summary>
    /// A video with subtitles. A task's cutscene plays in the task state it names; its Id is
    /// "{task CompleteId}.{TaskState}". The episode trailer's Id is "{episodeId}.trailer".
    /// </summary>
    public class Cutscene
    {
        private List<CutsceneLine> _lines = new List<CutsceneLine>();

        public string Id { get; set; }

        public TaskState TaskState { get; set; }

        public List<CutsceneLine> Lines
        {
            get { return _lines; }
            set { _lines = value ?? new List<CutsceneLine>(); }
        }

        /// <summary>
        /// Subtitle key of a line; a cutscene with a single line uses its Id.
        /// </summary>
        public string GetLocaKey(int lineIndex)
        {
            return Lines.Count > 1 ? string.Format("{0}.{1}", Id, lineIndex) : Id;
        }
    }
}
