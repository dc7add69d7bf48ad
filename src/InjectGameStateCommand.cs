/*
 * In debug builds only, replaces the on-disk key-value store with text assets bundled under
 * Resources. If no assets are found, nothing on disk is touched. Otherwise the KeyValueStore
 * directory is recreated and each asset is saved under its own name through signed file storage.
 * Exceptions are traced rather than thrown.
 */
using strange.extensions.command.impl;
using System.IO;
using UnityEngine;
using Alsanor.HiddenGame.Util;
using Alsanor.Services.Core.Storage;

public class InjectGameStateCommand : Command
{
    const string PATH_IN_RESOURCES = "GameState/KeyValueStore";

    private string PathToKeyValueStore
    {
        get { return Path.Combine(Application.persistentDataPath, "KeyValueStore"); }
    }

    public override void Execute()
    {
        if (!Debug.isDebugBuild)
        {
            return;
        }

        TextAsset[] textAssets = Resources.LoadAll<TextAsset>(PATH_IN_RESOURCES);
        if (textAssets.IsNullOrEmptyCollection())
        {
            return;
        }

        try
        {
            CopyDirectory(textAssets);
            AlsanorDebug.Trace("done injecting GameState");
        }
        catch (System.Exception e)
        {
            AlsanorDebug.Trace("couldn't inject game state", e);
        }
    }

    private void CopyDirectory(TextAsset[] textAssets)
    {
        AlsanorDebug.Trace("Trying to inject GameState...");
        // The directory is recreated before any saves, so an exception in the loop can leave only
        // some assets stored.
        FileUtility.ReCreateDir(PathToKeyValueStore);
        SbsSignedStorage storage = new SbsSignedStorage(new SbsFileStorage(), "YOUR_STORAGE_SIGNING_KEY");
        foreach (TextAsset textAsset in textAssets)
        {
            storage.Save(textAsset.name, textAsset.text, 1);
        }
    }
}
