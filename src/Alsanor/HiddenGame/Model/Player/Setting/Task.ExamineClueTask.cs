/*
 * A clue task whose badge cost starts at the game default and, unlike the base task, can be set.
 * That cost gates ShowHintInJournal and MissingGrind, and only a completion dialogue is created.
 */
using LitJson;
using Alsanor.HiddenGame.Model.Player.Progress;
using UnityEngine;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
    public class ExamineClueTask : BaseTask<TaskProgress<ExamineClueTask>, Clue>
    {
        private int _badges = Constants.GameConstants.DEFAULT_BADGES_COST;
        
        public ExamineClueTask() {}
        public ExamineClueTask(Episode episode) : base(episode) {}
        public ExamineClueTask(Episode episode, Clue item) : base(episode, item) {}

        public override int BadgesCost
        {
            get { return _badges; }
            set { _badges = value; }
        }

        protected override void InitDialogues()
        {
            DialogueComplete = new Dialogue();
        }
    }
}
