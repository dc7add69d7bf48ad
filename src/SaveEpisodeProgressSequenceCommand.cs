/*
 * Variant of SaveEpisodeProgressCommand that announces the current episode's progress, read from
 * Player.CurrentEpisode at the moment Execute runs.
 */
using System;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Controller;

public class SaveEpisodeProgressSequenceCommand : SaveEpisodeProgressCommand
{
    public SaveEpisodeProgressSequenceCommand()
        : base()
    {

    }

    public override Alsanor.HiddenGame.Model.Player.Progress.EpisodeProgress EpisodeProgress
    {
        get { return Player.CurrentEpisode.Progress; }
    }
}
