/*
 * Routes each loading request to one of two BaseLoader instances according to the episode.
 * Episodes that GameConstants marks as bundled go to a WWWLoader reading from streaming assets,
 * and all others go to an AAContentLoader. Character data for main characters always takes the
 * bundled loader, and global map icons always take the dynamic one.
 */
using System;
using UnityEngine;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model;
using Alsanor.HiddenGame.Model.Characters;
using Alsanor.HiddenGame.Model.HOGame.Layout;
using Alsanor.HiddenGame.Model.Puzzle;
using Alsanor.HiddenGame.Model.Player.Setting;


namespace Alsanor.HiddenGame.Service
{
    /**
     * Load resources based on Episode Id
     */
    public class LoaderService : ILoaderService
    {
        /// <summary>
        /// Built with bundled set to true, so its relative URLs resolve under
        /// Application.streamingAssetsPath.
        /// </summary>
        private BaseLoader _bundledLoader = new WWWLoader(true);
        private BaseLoader _dynamicLoader = new AAContentLoader();

        public LoaderService()
        {
        }

        public void LoadSceneData(Scene scene, Action<AssetBundle> callback)
        {
            // The episode id alone decides which loader serves the scene.
            var loader = GetLoader(scene.Episode.Id);
            loader.LoadSceneData(scene, callback);
        }

        public void LoadEpisode(string episodeId, Action<Episode> callback, bool loadEpisodeDataAsWell)
        {
            var loader = GetLoader(episodeId);
            loader.LoadEpisode(episodeId, callback, loadEpisodeDataAsWell);
        }

        public void LoadSceneBackground(Scene scene, Action<SceneBackground> callback)
        {
            var loader = GetLoader(scene.Episode.Id);
            loader.LoadSceneBackground(scene, callback);
        }

        public void LoadPuzzle<T>(ITask puzzleTask, Action<T> callback) where T : PuzzleData
        {
            var loader = GetLoader(puzzleTask.Episode.Id);
            loader.LoadPuzzle(puzzleTask, callback);
        }

        public void LoadCharacterData(string speakerId, Episode episode, Action<CharacterData> callback)
        {
            var loader = _dynamicLoader;
            // Main characters use the bundled loader even inside a dynamic episode, matching
            // BaseLoader reading their static data path.
            if (GameConstants.IsBundledEpisode(episode.Id) || GameConstants.IsMainCharacter(speakerId))
            { 
                loader = _bundledLoader;
            }

            loader.LoadCharacterData(speakerId, episode, callback);
        }

        public void LoadGlobalMapIcon(string episodeId, Action<Sprite> callback)
        {
            // Goes to the dynamic loader whatever the episode.
            _dynamicLoader.LoadGlobalMapIcon(episodeId, callback);
        }

        private ILoaderService GetLoader(string episodeId)
        {
            return GameConstants.IsBundledEpisode(episodeId) ? _bundledLoader : _dynamicLoader;
        }
    }
}
