/*
 * A task on a Character with a settable badge cost that starts at the default constant, offering
 * the same three constructors as its base. Its InitDialogues override gives it fresh, empty
 * Dialogue objects for both the start and the completion dialogue.
 */
using LitJson;
using Alsanor.HiddenGame.Model.Player.Progress;
using UnityEngine;
using Alsanor.HiddenGame.Model.Player.Setting;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
    public class TalkToCharacterTask : BaseTask<TaskProgress<TalkToCharacterTask>, Character>
    {
        public int _badges = Constants.GameConstants.DEFAULT_BADGES_COST;

        public TalkToCharacterTask()
            : base()
        {
        }

        public TalkToCharacterTask(Episode episode)
            : base(episode)
        {
        }

        public TalkToCharacterTask(Episode episode, Character item)
            : base(episode, item)
        {
        }

        public override int BadgesCost
        {
            get { return _badges; }
            set { _badges = value; }
        }

        protected override void InitDialogues()
        {
            DialogueStart = new Dialogue();
            DialogueComplete = new Dialogue();
        }
    }
}
