using strange.extensions.command.impl;
using System;
using System.Collections.Generic;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service;
using static Alsanor.HiddenGame.Service.SbsStorageService;
using Alsanor.Services.ErrorAnalytics;

namespace Alsanor.HiddenGame.Controller.Common
{
    public class InitPlayerCommand : Command
	{
        [Serializable]
        public class OldGlobalEpisodeProgress
        {
            public int PlayableScenes;
            public int BadgesEarned;
            public int BadgesSpent;
            public int TotalBadges;
            public DateTime DateFinished;
            public int FinishedChallenges;
            public bool HasPreorderedNextEpisode;
        }

        [Inject]
        public IStorageService StorageService { get; set; }
        [Inject]
        public ShowDiskErrorPopUpSignal ShowDiskErrorPopUpSignal { get; set; }
        [Inject]
        public ShowStorageErrorPopupSignal ShowStorageErrorSignal { get; set; }

        private bool OnAndroid
        {
            get
            {
#if UNITY_EDITOR
                return SbsConstants.EMULATE_ANDROID;
#else
					return true;
#endif
            }
        }
        private bool StorageErrorLocalizationExists
        {
            get {
                return Localization.GetText("android.generalstorageerror.title", false) != "android.generalstorageerror.title";
            }
        }

        public override void Execute()
        {
            if (injectionBinder.GetBinding<Player>() != null)
            {
                return;
            }
           
            Player player;

            try
            {
                player = StorageService.LoadPlayerState();
            }
            catch (Exception e)
            {
                AlsanorDebug.LogWarning(e);
                Retain();

                if (e is StorageException && OnAndroid && StorageErrorLocalizationExists)
                {
                    ShowStorageErrorSignal.Dispatch(e, HandleContinue);
                }
                else
                {
                    ShowDiskErrorPopUpSignal.Dispatch(e);
                }
                return;
            }

            if (player == null)
            {
                player = CreateNewPlayerAndSave();
            }
            else if (player.EpisodeProgresses.IsNullOrEmptyCollection())
            {
                MigrateEpisodeProgress(player);
            }
            else
            {
                SetEpisodeProgressIds(player);
            }
            
            RegisterPlayer(player);
            MigrateTutorialState(player);
        }

        private Player CreateNewPlayerAndSave()
        {
            Player player = new Player();
            StorageService.SavePlayerStateAsync(player, false);
            return player;
        }

        void HandleContinue()
        {
            StorageService.StorePlayerInPlayerPrefs();
            Player player = CreateNewPlayerAndSave();
            RegisterPlayer(player);
            Release();
        }

        private void RegisterPlayer(Player player)
        {
            ErrorAnalytics.RegisterObjectToSerialize("Player", player);
            injectionBinder.Bind<Player>().ToValue(player).CrossContext();
        }
        
        private void SetEpisodeProgressIds(Player player)
        {
            foreach (var epKvp in player.EpisodeProgresses)
            {
                epKvp.Value.Id = epKvp.Key;
            }
        }

        private void MigrateEpisodeProgress(Player player)
        {
            var globalProgress = StorageService.Load<Dictionary<string, OldGlobalEpisodeProgress>>("global_progress", false);
            if (globalProgress == null)
            {
                return;
            }
            foreach (var epId in player.AllEpisodeIds)
            {
                var ep = StorageService.Load<EpisodeProgress>("EpisodeProgress_" + epId, false);
                if (ep == null || !globalProgress.ContainsKey(epId))
                {
                    continue;
                }

                ep.PlayableScenes = globalProgress[epId].PlayableScenes;
                ep.BadgesSpent = globalProgress[epId].BadgesSpent;
                ep.TotalBadges = globalProgress[epId].TotalBadges;
                ep.DateFinished = globalProgress[epId].DateFinished;

                player.EpisodeProgresses[epId] = ep;
            }
            StorageService.SavePlayerState(player, false);
        }

        private void MigrateTutorialState(Player player)
        {
            if (player.TutorialIndex > 0)
            {
                var tutConfigManager = injectionBinder.GetInstance<Service.Configuration.TutorialConfigManager>();
                tutConfigManager.MigrateTutorialState();
                StorageService.SavePlayerStateAsync(player, false);
            }
        }
    }
}
