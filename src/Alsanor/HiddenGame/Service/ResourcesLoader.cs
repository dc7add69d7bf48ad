/*
 * Loads content from Unity's Resources folders. Asset bundles stored as TextAsset bytes are
 * rebuilt into bundles in memory, and text is read from TextAssets either synchronously or through
 * a promise-wrapped coroutine. Missing resources are logged and reported as null.
 */
using System;
using System.Collections;
using UnityEngine;
using Promises;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model;

namespace Alsanor.HiddenGame.Service
{
    public class ResourcesLoader : BaseLoader
    {
        public override IEnumerator LoadAssetBundle(string url, Action<AssetBundle> callback)
        {
            ResourceRequest resourceRequest = Resources.LoadAsync<TextAsset>(url);
            yield return resourceRequest;

            var result = resourceRequest.asset as TextAsset;
            if (result == null)
            {
                AlsanorDebug.LogWarning("Could not load AssetBundle as TextAsset from Resources path: " + url);
                callback(null);
                yield break;
            }
            
            // The TextAsset's raw bytes are treated as a complete asset bundle file and rebuilt in
            // memory.
            AssetBundleCreateRequest request = AssetBundle.CreateFromMemory(result.bytes);
            yield return request;

            callback(request.assetBundle);
        }

        public string LoadText(string path)
        {
            var textAsset = UnityEngine.Resources.Load<TextAsset>(path);
            // Returns null when no TextAsset exists at path.
            return textAsset != null ? textAsset.text : null;
        }

        public override void LoadTextAsync(string path, Action<string> callback)
        {
            Promise<TextAsset> loadTextAssetPromise = Promise.WithCoroutine<TextAsset>(() => LoadAsyncFromResources<TextAsset>(path));
            loadTextAssetPromise.OnFulfilled +=
                delegate(TextAsset textAsset)
                {
                    // A missing TextAsset still triggers the callback, with null, after a warning.
                    if (textAsset != null)
                    {
                        callback(textAsset.text);
                    }
                    else
                    {
                        AlsanorDebug.LogWarning("Could not load TextAsset: " + path);
                        callback(null);
                    }
                };
        }
    }
}
