/*
 * Contract for loading game content, with each result handed to a callback instead of being
 * returned.
 */
using Alsanor.HiddenGame.Model;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Puzzle;
using Alsanor.HiddenGame.Model.Characters;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.HOGame.Layout;
using UnityEngine;
using System;

public interface ILoaderService
{
    void LoadSceneData(Scene scene, Action<AssetBundle> callback);
    /// <summary>
    /// Episode data is loaded as well unless false is passed.
    /// </summary>
    void LoadEpisode(string episodeId, Action<Episode> callback, bool loadEpisodeDataAsWell = true);
    /// <summary>
    /// The callback may be omitted.
    /// </summary>
    void LoadSceneBackground(Scene scene, Action<SceneBackground> callback = null);
    /// <summary>
    /// T selects the PuzzleData subtype that is passed to the callback.
    /// </summary>
    void LoadPuzzle<T>(ITask puzzleTask, Action<T> callback) where T : PuzzleData;
    void LoadCharacterData(string characterId, Episode episode, Action<CharacterData> callback);
    void LoadGlobalMapIcon(string episodeId, Action<Sprite> callback);
}
