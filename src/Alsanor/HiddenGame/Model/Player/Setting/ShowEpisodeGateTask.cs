/*
 * A journal-navigation task on a Scene that carries an episode gate state and the time left. Its
 * CompleteId equals its Id.
 */
using System;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service.Configuration;
using LitJson;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
    public class ShowEpisodeGateTask : BaseTask<TaskProgress<ShowEpisodeGateTask>, Scene>
    {
        public ShowEpisodeGateTask()
            : base()
        {
        }

        public override string CompleteId
        {
            get
            {
                return string.Format("{0}", Id);
            }
        }

        [NotLocalized]
        public EpisodeGateState State { get; set; }

        [NotLocalized]
        public TimeSpan TimeLeft { get; set; }

        /// <summary> Always <see cref="TaskCategory.JournalNavigation"/>, but can't be <code>[JsonIgnore]</code> because construction logic depends on that. </summary>
        [NotLocalized]
        public override TaskCategory TaskCategory
        {
            get
            {
                return TaskCategory.JournalNavigation;
            }
            // Assignments are accepted and dropped, so whatever category is written reads back as
            // JournalNavigation.
            set
            {
            }
        }
    }
}
