/*
 * Base for commands that save the whole player state and then announce an episode's progress as
 * updated; subclasses decide which EpisodeProgress is announced. The save call passes false as its
 * second argument, and the signal is dispatched once that call returns.
 */
using System;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Controller;

public abstract class SaveEpisodeProgressCommand : strange.extensions.command.impl.Command
{
    protected SaveEpisodeProgressCommand()
        : base()
    {

    }

    [Inject]
    public Player Player { get; set; }

    [Inject]
    public IStorageService StorageService { get; set; }

    [Inject]
    public EpisodeProgressUpdatedSignal EpisodeProgressUpdatedSignal { set; get; }

    public abstract Alsanor.HiddenGame.Model.Player.Progress.EpisodeProgress EpisodeProgress { get; }

    public override void Execute()
    {
        StorageService.SavePlayerStateAsync(Player, false);

        EpisodeProgressUpdatedSignal.Dispatch(EpisodeProgress);
    }
}
