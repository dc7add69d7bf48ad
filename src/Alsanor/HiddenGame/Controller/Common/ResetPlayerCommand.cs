/*
 * Wipes all local data and quits. Every PlayerPrefs entry is deleted and saved, then every file
 * and, recursively, every subdirectory under persistentDataPath is deleted through RetryIO. The
 * in-memory Player is not changed; quitting ends the session instead.
 */
using strange.extensions.command.impl;
using System.IO;
using UnityEngine;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.Services.Utilities;

namespace Alsanor.HiddenGame.Controller.Common
{
	public class ResetPlayerCommand : Command
    {
        [Inject]
        public Player Player { get; set; }

        public override void Execute()
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();

            foreach (string file in Directory.GetFiles(Application.persistentDataPath))
            {
                RetryIO.DeleteFile(file);
            }

            foreach (string dir in Directory.GetDirectories(Application.persistentDataPath))
            {
                RetryIO.DeleteDirectory(dir, true);
            }

            Application.Quit();
        }
    }
}
