/*
 * Hidden-object scene command for find-clue tasks. It treats the task's item as the scene to play,
 * stamps that scene's id as the background of the task's start and completion dialogues, and then
 * runs the base flow. Tasks marked StartImmediately skip the jingle and bypass the base
 * CanPlayGame check.
 */
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Controller.GameFlow;



namespace Alsanor.HiddenGame.Controller.Task
{
    public class TryDoFindClueInSceneTaskCommand : BaseTryPlayHOSceneCommand
    {
        [Inject]
        public ITask Task { get; set; }

        protected override Scene SceneToPlay
        {
            get { return (Scene)Task.Item; }
        }

        protected override bool ShouldPlayJingle
        {
            get { return !Task.StartImmediately; }
        }

        protected override bool CanPlayGame
        {
            get { return Task.StartImmediately || base.CanPlayGame; }
        }

        public override void Execute()
        {
            if (Task.DialogueStart != null)
            {
                Task.DialogueStart.Background = SceneToPlay.Id;
            }
            if (Task.DialogueComplete != null)
            {
                Task.DialogueComplete.Background = SceneToPlay.Id;
            }
            base.Execute();
        }
    }
}
