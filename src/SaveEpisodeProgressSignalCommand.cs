/*
 * Variant of SaveEpisodeProgressCommand that announces whatever EpisodeProgress was injected,
 * which need not be the current episode's; the private getter exposes it only through
 * EpisodeProgress.
 */
using System;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Controller;

public class SaveEpisodeProgressSignalCommand : SaveEpisodeProgressCommand
{
    public SaveEpisodeProgressSignalCommand()
        : base()
    {

    }
    [Inject]
    public EpisodeProgress InjectedFromSignalEpisodeProgress {private get;set;}

    public override Alsanor.HiddenGame.Model.Player.Progress.EpisodeProgress EpisodeProgress
    {
        get { return InjectedFromSignalEpisodeProgress; }
    }
}
