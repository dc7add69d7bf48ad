/*
 * Test scene that sets the player's current dialogue to a task's start or completion dialogue.
 */
using DataEncoding;
using DesignByContract;
using strange.extensions.command.impl;
using UnityEngine;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Service;

namespace Alsanor.HiddenGame.Views.TestViews
{
    public class TestDialogueScene : BaseTestScene
    {
        /// <summary>
        /// Selects which of the task's two dialogues SetupScene uses.
        /// </summary>
        public enum DialogueType
        {
            Start,
            Complete
        }
	
        [SerializeField]
        private DialogueType _dialogueType = DialogueType.Start;

        [SerializeField]
        private string _taskId = string.Empty;

        /// <summary>
        /// Finds the task in the current episode by _taskId and takes the chosen dialogue. A
        /// missing task or missing dialogue fails Check.Require with a message naming the ids.
        /// </summary>
        public override void SetupScene()
        {
            var task = Player.CurrentEpisode.Tasks.Find(t => t.Id == _taskId);
            Check.Require(task != null, string.Format("Cannot find Task: {0} for Episode: {1} ", _taskId, _episodeId));

            Dialogue dialogue = null;
            switch (_dialogueType)
            {
            case DialogueType.Complete:
                dialogue = task.DialogueComplete;
                break;
            case DialogueType.Start:
                dialogue = task.DialogueStart;
                break;
            }

            Check.Require(dialogue != null, string.Format("Cannot find DialogueType: {0} for Task: {1} in Episode: {2} ", _dialogueType.ToString(), _taskId, _episodeId));
            Player.CurrentDialogue = dialogue;
        }

        /// <summary>
        /// Sets the test parameters from code. Awake already uses _episodeId, so a new episode id
        /// reaches the saved player only if this is called before Awake.
        /// </summary>
        public void SetConfig(string episodeId, string taskId, DialogueType dialogueType)
        {
            _episodeId = episodeId;
            _taskId = taskId;
            _dialogueType = dialogueType;
        }
    }
}
