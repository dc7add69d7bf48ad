/*
 * Prepares the MasterAudio playlists for the current episode. On the first run
 * (GameState.BundledMusic still null) it loads the SFX and Jingle clips from Resources, then takes
 * the first episode's music names as the bundled list, loading that episode if needed; later runs
 * reuse the stored list. SetupMusic then drops Music clips the current episode does not use, works
 * out which required names are missing and loads them. The command stays retained until every
 * requested clip has reported back.
 */
using System.Collections.Generic;
using System.Linq;
using strange.extensions.command.impl;
using UnityEngine;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Service;

namespace Alsanor.HiddenGame.Controller.Audio
{
    public class InitAudioCommand : Command
    {
        /// <summary>
        /// Counts callbacks from LoadMusic, including failed loads that return a null clip; it is
        /// compared with filesRequired to decide when to Release.
        /// </summary>
        private int filesLoaded;
        private int filesRequired;

        [Inject]
        public Model.Player.Progress.Player Player { get; set; }

        [Inject]
        public GameState GameState { get; set; }

        [Inject]
        public ILoaderService LoaderService { get; set; }

        public override void Execute()
        {
            // Keeps the command alive across the asynchronous loads; Release comes from SetupMusic
            // when nothing is missing, or from HandleClipLoaded after the last clip.
            Retain();
            if (GameState.BundledMusic == null)
            {
                List<AudioClip> sfxClips = Resources.LoadAll<AudioClip>("Audio/SFX").ToList();
                sfxClips.ForEach(clip => MasterAudio.AddSongToPlaylist("SFX", clip));

                List<AudioClip> jingleClips = Resources.LoadAll<AudioClip>("Audio/Jingle").ToList();
                jingleClips.ForEach(clip => MasterAudio.AddSongToPlaylist("Jingle", clip));

                GatherBundledMusic(SetupMusic);
            }
            else
            {
                SetupMusic(GameState.BundledMusic);
            }
        }

        private void GatherBundledMusic(System.Action<List<string>> setupMusic)
        {
            // The bundled set is the first episode's music; if the player is on that episode its
            // data is already at hand, otherwise that episode is loaded first.
            if (Player.CurrentEpisode.Id == GameConstants.FIRST_EPISODE)
            {
                setupMusic(Player.CurrentEpisode.EpisodeAudio.AllMusicNames);
            }
            else
            {
                LoaderService.LoadEpisode(GameConstants.FIRST_EPISODE, ep => setupMusic(ep.EpisodeAudio.AllMusicNames), false);
            }
        }

        private void SetupMusic(List<string> bundledMusic)
        {
            GameState.BundledMusic = bundledMusic;

            var requiredMusic = Player.CurrentEpisode.EpisodeAudio.AllMusicNames;
            // Clearing comes before the diff, so clips the current episode no longer needs are
            // destroyed and only still-wanted clips count as loaded.
            ClearMusicPlayList(requiredMusic);

            var listLoaded = MasterAudio.GrabPlaylist("Music").MusicSettings
                .Where(setting => setting.clip != null).Select(setting => setting.clip.name);
            // Example: with required [a, b, c] and a already in the Music playlist, [b, c] is left
            // to load.
            requiredMusic = requiredMusic.Where(song => !listLoaded.Contains(song)).ToList();

            if (requiredMusic.IsNullOrEmptyCollection())
            {
                Release();
                return;
            }

            LoadMusic(requiredMusic, bundledMusic);
        }

        private void ClearMusicPlayList(List<string> requiredMusic)
        {
            var musicSettings = MasterAudio.GrabPlaylist("Music").MusicSettings;
            if (musicSettings != null)
            {
                for (int i = 0; i < musicSettings.Count; i++)
                {
                    var item = musicSettings[i];
                    if (item.clip != null && !requiredMusic.Contains(item.clip.name))
                    {
                        Object.Destroy(item.clip);
                        // Decrementing i after RemoveAt makes the loop re-check the element that
                        // shifted into this slot.
                        musicSettings.RemoveAt(i--);
                    }
                }
            }
        }

        private void LoadMusic(List<string> requiredMusic, List<string> bundledMusic)
        {
            BaseLoader bundledLoader = new WWWLoader(true);
            BaseLoader dynamicLoader = new AAContentLoader();

            filesRequired = requiredMusic.Count;

            foreach (var clipName in requiredMusic)
            {
                // Bundled names load through WWWLoader from the bundled directory, and others
                // through AAContentLoader from the general directory; for example, bundled "map_a"
                // becomes EpisodeBundledDirectory + "music/map_a.mp3".
                var isBundled = bundledMusic.Contains(clipName);
                var clipLoadPath = string.Format("{0}{1}/{2}{3}",
                    isBundled ? DataConstants.EpisodeBundledDirectory : DataConstants.EpisodeGeneralDirectory,
                    "music", clipName, ".mp3");
                // Copied so that each callback keeps its own clip name.
                var tempName = clipName;
                var loader = isBundled ? bundledLoader : dynamicLoader;
                loader.LoadAudioClip(clipLoadPath, clip => HandleClipLoaded(clip, tempName));
            }
        }

        private void HandleClipLoaded(AudioClip clip, string name)
        {
            if (clip != null)
            {
                // The clip is renamed to the requested name, since later runs match playlist
                // entries by clip.name.
                clip.name = name;
                MasterAudio.AddSongToPlaylist("Music", clip);
            }
            // Null clips still count, so a failed load does not keep the command retained.
            if (++filesLoaded == filesRequired)
            {
                Release();
            }
        }
    }
}
