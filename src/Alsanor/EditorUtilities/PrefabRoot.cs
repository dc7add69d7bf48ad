/*
 * Unity component holding a path and scene name, hidden in the inspector.
 */
using UnityEngine;

namespace Alsanor.EditorUtilities
{
    public class PrefabRoot : MonoBehaviour {
        [HideInInspector]
        public string path;
        [HideInInspector]
        public string sceneName;
    }
}
