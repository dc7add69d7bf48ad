/*
 * A character task that always starts immediately, skips the complete view and awards 0 points,
 * with setters that ignore data. Unlike the base task, it stores a VariationName.
 */
using LitJson;
using Alsanor.HiddenGame.Model.Player.Progress;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
    public class CinematicTask : BaseTask<TaskProgress<CinematicTask>, Character>
    {
        public CinematicTask() {}
        public CinematicTask(Episode episode) : base(episode) {}
        public CinematicTask(Episode episode, Character item) : base(episode, item) {}

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public override int Points
        {
            get { return 0; }
            set {}
        }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public override bool StartImmediately
        {
            get { return true; }
            set {}
        }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public override bool SkipCompleteView
        {
            get { return true; }
            set {}
        }

        public override string VariationName
        {
            get;
            set;
        }


        /// <summary>
        /// Only a completion dialogue is created; DialogueStart stays null, so UpdateIds gives it
        /// no id.
        /// </summary>
        protected override void InitDialogues()
        {
            DialogueComplete = new Dialogue();
        }
    }
}
