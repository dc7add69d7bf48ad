/*
 * Saves player state either synchronously or asynchronously, with a force-sync flag, and saves
 * settings asynchronously; it loads both back. It also reads any key as a typed value or as a raw
 * dictionary, and loads global episode progress keyed by string.
 */
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.Services.Core.Data;
using System.Collections.Generic;

namespace Alsanor.HiddenGame.Service
{
    /// <summary>
    /// Local Disk storage Service.
    /// </summary>
    public interface IStorageService {
        
        bool CanSync { get; }

        void SavePlayerStateAsync( Player player, bool forceSync );

        void SavePlayerState( Player player, bool forceSync );

        Player LoadPlayerState();

        void SaveSettingsAsync( GameSettings gameSettings );

        GameSettings LoadSettings();

        /// <summary>
        /// usingTypeInfo defaults to false, so a plain Load&lt;T&gt;(key) call passes false.
        /// </summary>
        T Load<T>(string key, bool usingTypeInfo = false);

        SbsDictionary Load(string key);

        Dictionary<string, GlobalEpisodeProgress> LoadGlobalProgress();

        void StorePlayerInPlayerPrefs();
    }
}
