/*
 * On execute, resets the download progress display by dispatching a progress of 0 on
 * ShowDownloadProgressSignal.
 */
using System;
using Promises;
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Util;
using Alsanor.HiddenGame.Views.Common;
using Alsanor.Services.Core.Data;
using Player = Alsanor.HiddenGame.Model.Player.Progress.Player;
using Version = Alsanor.HiddenGame.Util.Versioning.Version;


public class DisableDownloadProgressLabelCommand : Command
{
    [Inject]
    public ShowDownloadProgressSignal ShowDownloadProgressSignal { get; set; }

    public override void Execute()
    {
        ShowDownloadProgressSignal.Dispatch(0f);
    }
}
