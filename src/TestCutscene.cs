/*
 * Test scene setup that makes the first cutscene of the configured task the player's current one,
 * for a cutscene view to pick up.
 */
using System.Linq;
using DesignByContract;
using Alsanor.HiddenGame.Model.General;
using Alsanor.HiddenGame.Model.Player.Setting;

using UnityEngine;

public class TestCutscene : Alsanor.HiddenGame.Views.TestViews.BaseTestScene
{
    [SerializeField]
    private string          _taskId;

    public override void SetupScene()
    {
        // Only a task with this id that has at least one cutscene matches. Otherwise Check.Require
        // fails with a message naming the task and episode ids.
        var task = Player.CurrentEpisode.Tasks.Find(t => t.Id == _taskId && !t.Cutscenes.IsNullOrEmptyCollection());
        Check.Require(task != null, string.Format("Cannot find Task: {0} for Episode: {1} ", _taskId, Player.CurrentEpisode.Id));
        var cutscene = task.Cutscenes.FirstOrDefault();
        Player.CurrentTask = task;
        Player.CurrentCutscene = cutscene;
    }
}
