/*
 * Loads episodes, scene bundles and backgrounds, puzzles, character data, map icons and audio
 * clips, and hands each result to a callback instead of returning it. Most requests build a URL
 * with DataConstants and run the subclass's LoadAssetBundle coroutine as a Job. A second Job then
 * loads one named asset of the requested type and unloads the bundle. Episode settings arrive as
 * JSON through LoadTextAsync and can be followed by the episode data bundle. Requests for the same
 * scene background share one in-flight load through the backgroundCallbacks dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Promises;
using Alsanor.Services.ErrorAnalytics;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model;
using Alsanor.HiddenGame.Model.Characters;
using Alsanor.HiddenGame.Model.Data;
using Alsanor.HiddenGame.Model.HOGame.Layout;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Puzzle;

namespace Alsanor.HiddenGame.Service
{
    public abstract class BaseLoader : ILoaderService
    {
        protected BaseLoader() { }

        public abstract void LoadTextAsync(string url, Action<string> callback);

        /// <summary>
        /// A scene that already holds a bundle gets it back at once; otherwise the bundle is
        /// downloaded and passed to the callback as is, without loading any asset from it or
        /// unloading it.
        /// </summary>
        public void LoadSceneData(Scene scene, Action<AssetBundle> callback)
        {
            if (scene.Bundle != null)
            {
                callback (scene.Bundle);
            }
            else
            {
                this.StartLoadSceneDataJob(scene, callback);
            }
        }

        /// <summary>
        /// When loadEpisodeDataAsWell is true, the callback runs only after the episode data bundle
        /// has also been loaded and assigned.
        /// </summary>
        public void LoadEpisode(string episodeId, Action<Episode> callback,bool loadEpisodeDataAsWell)
        {
            this.StartLoadEpisodeJob(episodeId, callback,loadEpisodeDataAsWell);
        }


        /// <summary>
        /// Pending background callbacks per scene id, compared ignoring case, so "Scene1" and
        /// "scene1" share one entry; an entry exists only while a load for that id is in flight.
        /// </summary>
        private Dictionary<string, Action<SceneBackground>> backgroundCallbacks = new Dictionary<string, Action<SceneBackground>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Three cases: a background already held by the episode is returned at once; a load
        /// already running for this scene id gets the callback chained onto its delegate; otherwise
        /// a new load starts. Callback may be null.
        /// </summary>
        public void LoadSceneBackground(Scene scene, Action<SceneBackground> callback)
        {
            var sceneBackground = scene.Episode.GetSceneBackground(scene.CompleteId);
            if (sceneBackground != null)
            {
                AlsanorDebug.Trace("add scene background " + scene.CompleteId);
                scene.Episode.AddSceneBackground(sceneBackground);

                if (callback != null)
                {
                    callback(sceneBackground);
                }
            }
            else if (backgroundCallbacks.ContainsKey(scene.Id))
            {
                // Joins the running load; every chained callback is invoked once with the same
                // result when it completes.
                backgroundCallbacks[scene.Id] += callback;
            }
            else
            {
                backgroundCallbacks[scene.Id] = callback;
                AlsanorDebug.Trace("load scene background " + scene.CompleteId);
                StartLoadSceneBackground(scene);
            } 
        }

        private void StartLoadSceneDataJob(Scene scene,  Action<AssetBundle> callback)
        {
            var url = DataConstants.GetSceneDataBundleUrl(scene.Episode.Id, scene.Id);
            // Job.make runs the subclass's LoadAssetBundle coroutine; the callback receives null
            // if the download fails.
            Job.make(LoadAssetBundle(url, callback));
        }

        private void StartLoadEpisodeJob(string episodeId, Action<Episode> callback,bool loadEpisodeDataAsWell)
        {
            var url = DataConstants.GetEpisodeSettingUrl(episodeId);
            // The settings JSON is mapped straight onto an Episode before the optional data load.
            LoadTextAsync(url, (episodeSettingJson) =>
            {
                var episode = LitJson.JsonMapper.ToObject<Episode>(episodeSettingJson, true);
                if (loadEpisodeDataAsWell)
                {
                    this.LoadEpisodeData(episode, callback);
                }
                else
                {
                    callback(episode);
                }
            });
        }

        /// <summary>
        /// The asset inside the puzzle bundle is looked up by the short name of T, so the bundle's
        /// asset must be named exactly after the requested PuzzleData subtype.
        /// </summary>
        public void LoadPuzzle<T>(ITask puzzleTask, Action<T> callback) where T : PuzzleData
        {
            var url = DataConstants.GetPuzzleDataBundleUrl(puzzleTask.Episode.Id, puzzleTask.Id);
            this.LoadBundleAndGetSingleAssetFromIt(url, typeof(T).Name, callback);
        }

        /// <summary>
        /// Returns the episode's cached data when present; otherwise loads the asset named
        /// speakerId, either from the main-character path or from the episode's NPC bundle.
        /// </summary>
        public void LoadCharacterData(string speakerId, Episode episode, Action<CharacterData> callback)
        {
            var characterData = episode.GetCharacterData(speakerId);
            if (characterData == null)
            {
                string url = null;
                if (GameConstants.IsMainCharacter(speakerId))
                {
                    // For main characters (always the same), use the static data instead of assetbundles
                    url = DataConstants.GetMainCharacterDataPath(speakerId);
                }
                else
                {
                    // For NPCs, get from AssetBundle
                    url = DataConstants.GetCharacterBundleUrl(episode.Id, speakerId);
                }

                this.LoadBundleAndGetSingleAssetFromIt<CharacterData>(url, speakerId, (data) =>
                {
                    // On low-RAM Android devices the data is not cached on the episode, so each
                    // request for that speaker loads it again.
                    if(!Android.AndroidMemoryMonitor.LowRamDevice)
                    {
                        episode.AddCharacterData(data);
                    }
                    callback(data);
                });
            }
            else
            {
                callback.Invoke(characterData);
            }
        }

        public void LoadGlobalMapIcon(string episodeId, Action<Sprite> callback)
        {
            var url = DataConstants.GetEpisodeGlobalMapIconBundleUrl(episodeId);
            // The asset inside the icon bundle is named after the episode id.
            LoadBundleAndGetSingleAssetFromIt(url, episodeId, callback);
        }

#region private methods
        private void LoadEpisodeData(Episode episode, Action<Episode> callback)
        {
            string url = DataConstants.GetEpisodeDataBundleUrl(episode.Id);
            // The asset name comes from DataConstants.GetEpisodeDataIdentifier; episode.Data is
            // assigned before the callback, so callers can read it at once.
            LoadBundleAndGetSingleAssetFromIt<EpisodeData>(url, 
                                                           DataConstants.GetEpisodeDataIdentifier(episode.Id), 
                                                           (episodeData) =>
                                                           {
                                                                episode.Data = episodeData;
                                                                callback(episode);
                                                           });
        }

        private void StartLoadSceneBackground(Scene scene)
        {
            var url = DataConstants.GetSceneBackgroundBundleUrl(scene.Episode.Id, scene.Id);
            // The asset is named "<episodeId>.<sceneId>", e.g. episode "ep1" and scene "s3" give
            // "ep1.s3".
            LoadBundleAndGetSingleAssetFromIt<SceneBackground>(url,
                                                               scene.Episode.Id+ "." + scene.Id,
                                                              (sceneBackground) =>
                                                              {
                                                                  // Read before the entry is removed below; it is null
                                                                  // when the first requester passed no callback.
                                                                  var callback = backgroundCallbacks.GetValueOrDefault(scene.Id);
                                                                  if (sceneBackground != null)
                                                                  {
                                                                      sceneBackground.name = sceneBackground.name.ToLower(); // lower case all characters because on iOS they were sometimes lower, sometimes upper. Probably Apple's fault. 
                                                                      sceneBackground.SceneId = sceneBackground.SceneId.ToLower();

                                                                      // With a requester waiting, the background is
                                                                      // appended; without one it goes to the front of the
                                                                      // list.
                                                                      if (callback != null)
                                                                      {
                                                                          scene.Episode.SceneBackgrounds.Add(sceneBackground);
                                                                      }
                                                                      else
                                                                      {
                                                                          scene.Episode.SceneBackgrounds.Insert(0, sceneBackground);
                                                                      }
                                                                  }

                                                                  // Removed before the callbacks, so a request made
                                                                  // during them starts a load of its own instead of
                                                                  // joining this finished entry.
                                                                  backgroundCallbacks.Remove(scene.Id);
                                                                  if (callback != null)
                                                                  {
                                                                      callback(sceneBackground);
                                                                  }
                                                              });
        }

        /// <summary>
        /// Chains two Jobs: the bundle download, then the asset load. A failed download skips the
        /// second Job and calls back with null.
        /// </summary>
        private void LoadBundleAndGetSingleAssetFromIt<T>(string url, string identifier, Action<T> callback) where T : UnityEngine.Object
        {
            Job.make(LoadAssetBundle(url, (bundle) =>
            {
                if (bundle != null)
                {
                    Job.make(this.LoadFromBundle(bundle, identifier, callback));
                }
                else
                {
                    callback(null);
                }
            }));
        }
        #endregion

        /// <summary>
        /// Yields the request first and the clip as its last value. On an error it logs and yields
        /// a new empty AudioClip instead of failing.
        /// </summary>
        protected IEnumerator LoadAudioClipRoutine(string url)
        {
            using (var www = new WWW(url))
            {
                yield return www;
                if (www.error == null)
                {
                    yield return www.GetAudioClip(doStream: false, threeD: true);
                }
                else
                {
                    AlsanorDebug.LogWarning(www.error, url);
                    yield return new AudioClip();
                }
            }
        }

        /// <summary>
        /// The result is null when the bundle has no asset with that name or the asset is not a T.
        /// </summary>
        private IEnumerator LoadFromBundle<T>(AssetBundle bundle, string identifier, Action<T> callback) where T : UnityEngine.Object
        {
            AssetBundleRequest loadRequest = bundle.LoadAsync(identifier, typeof(T));
            yield return loadRequest;

            T result = loadRequest.asset as T;
            // Unload(false) frees the bundle but keeps the asset already loaded from it, so the
            // result stays usable in the callback.
            bundle.Unload(false);

            callback(result);
        }

        /// <summary>
        /// Yields the request, then the loaded asset (or null) as its last value.
        /// </summary>
        protected IEnumerator LoadAsyncFromResources<T>(string identifier) where T : UnityEngine.Object
        {
            ResourceRequest loadRequest = Resources.LoadAsync<T>(identifier);
            yield return loadRequest;
            yield return loadRequest.asset as T;
        }

        public abstract IEnumerator LoadAssetBundle(string url, Action<AssetBundle> callback);

        public virtual void LoadAudioClip(string relativeUrl, Action<AudioClip> callback)
        {
            // Uses relativeUrl without any prefix; subclasses that need a base path override this
            // method.
            var loadAudioPromise = Promise.WithCoroutine<AudioClip>(() => LoadAudioClipRoutine(relativeUrl));
            loadAudioPromise.OnFulfilled += (result) => callback(result);
        }

    }
}
