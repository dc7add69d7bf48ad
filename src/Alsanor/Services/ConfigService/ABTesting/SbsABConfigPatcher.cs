/*
 * Applies A/B patches to a JSON config in place. Each patch gives a dot-separated path rooted at
 * "$" and a value. The value is reparsed as JSON, the path is walked one segment at a time, and
 * only an existing node is replaced, so patches never add keys or grow arrays.
 */
namespace Alsanor.Services.ConfigService.ABTesting {

using SimpleJSON;
using System;

public class SbsABConfigPatcher {
    public SbsABConfigPatcher() {
    }

    public const string AB_CONFIG_KEY_STRING = "key";

    public const string AB_CONFIG_VALUE_STRING = "value";

    public const string AB_CONFIG_START_STRING = "$";

    public const char AB_CONFIG_SPLIT_CHAR = '.';

    public static SbsABConfigPatcher singleton = new SbsABConfigPatcher();

    public static void RewriteConfig(JSONNode config, JSONNode patches)
    {
        SbsABConfigPatcher.singleton.rewriteConfig(config, patches);
    }

    protected virtual void rewriteConfig(JSONNode config, JSONNode patches)
    {
        if (config != null && patches != null) {
            foreach (JSONNode patch in patches.AsArray) {
                this.rewritePatch(patch, config);
            }
        }
    }

    private void rewritePatch(JSONNode patch, JSONNode config)
    {
        string key = (string)patch[AB_CONFIG_KEY_STRING];
        JSONNode value = patch[AB_CONFIG_VALUE_STRING];
        JSONNode patch_value;
        try {
            // Wrapping in brackets lets a bare scalar such as 5 or true parse as a typed node
            // (element 0 of a one-item array); if parsing throws, the raw value is kept.
            patch_value = (JSON.Parse("[" + (string)value + "]"))[0];
        } catch (Exception) {
            patch_value = value;
        }
        if (key != null && patch_value != null) {
            string[] keys_path = key.Split(AB_CONFIG_SPLIT_CHAR);
            // A key like "$.shop.items.2.price" splits into five segments; a lone "$", or a path
            // not starting with it, is ignored.
            if (keys_path != null && keys_path.Length > 1 && keys_path[0].Equals(AB_CONFIG_START_STRING)) {
                this.findConfigLeafAndRewrite(config, keys_path, patch_value);
            }
        }
    }

    /// <summary>
    /// Starts at segment 1 because segment 0 is the root marker. A missing segment stops the walk
    /// with no change, and the last segment is rewritten on its parent.
    /// </summary>
    private void findConfigLeafAndRewrite(JSONNode current, string[] keys, JSONNode value)
    {
        for (int i = 1; i < keys.Length; i++) {
            JSONNode child = this.getChildForKey(current, keys[i]);
            if (child == null) {
                break;
            } else if (i == keys.Length - 1) {
                this.rewriteValue(current, keys[i], value);
            } else {
                current = child;
            }
        }
    }

    /// <summary>
    /// Numeric segments try an array index first, then a key lookup, so "2" can also match an
    /// object member named "2".
    /// </summary>
    protected virtual JSONNode getChildForKey(JSONNode node, string key)
    {
        int arrayIndex;
        if (int.TryParse(key, out arrayIndex) && node[arrayIndex] != null) {
            return node[arrayIndex];
        }
        if (node[key] != null) {
            return node[key];
        }
        return null;
    }

    protected virtual void rewriteValue(JSONNode node, string key, JSONNode value)
    {
        int arrayIndex;
        if (node is JSONArray && int.TryParse(key, out arrayIndex) && node[arrayIndex] != null) {
            node[arrayIndex] = value;
        } else if (node[key] != null) {
            node[key] = value;
        }
    }
}
}
