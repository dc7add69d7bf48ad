/*
 * Describes a change in access to a Scene as a type, which defaults to SceneExpansion, and a value
 * of at least 1. The scene is held as an object that is excluded from JSON, and its id is the
 * persisted fallback. Opposite builds the reversing access by swapping expansion with contraction
 * and lock with unlock.
 */
using UnityEngine;
using LitJson;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
    public class SceneAccess
    {
        public AccessType Type = AccessType.SceneExpansion;
        string _sceneId;
        int _value = 1;

        public SceneAccess()
        {

        }

        /// <summary>
        /// Negative Values or 0 will result into 1!
        /// </summary>
        public int Value
        {
            get { return _value; }
            // Mathf.Clamp(value, 1, value) raises anything below 1 to 1 and keeps larger values:
            // -3 and 0 both become 1, and 7 stays 7.
            set { _value = Mathf.Clamp(value, 1, value); }
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing), NotLocalized]
        public Scene Scene { get; set; }

        public string SceneId
        {
            get
            {
                // Once a Scene is assigned, its id wins; the stored id is read only while Scene is
                // null.
                return Scene != null ? Scene.Id : _sceneId;
            }
            set
            {
                _sceneId = value;
            }
        }

        /// <summary> Creates a <see cref="SceneAccess"/> that negates the effect of this instance. </summary>
        public SceneAccess Opposite()
        {
            var newType = Type;
            switch (Type)
            {
                case AccessType.SceneExpansion: newType = AccessType.SceneContraction; break;
                case AccessType.SceneContraction: newType = AccessType.SceneExpansion; break;
                case AccessType.SceneLock: newType = AccessType.SceneUnlock; break;
                case AccessType.SceneUnlock: newType = AccessType.SceneLock; break;
            }

            // Types other than the four listed keep their own type. The copy shares the Scene but
            // not the stored id, so an opposite made while Scene is null reports a null SceneId.
            return new SceneAccess { Type = newType, Value = Value, Scene = Scene };
        }
    }
}
