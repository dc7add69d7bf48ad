/*
 * An episode object that also supplies a Unity sprite to display.
 */
using UnityEngine;

namespace Alsanor.HiddenGame.Model.Player.Setting {
    public interface IItem : IdBased, EpisodeObject {
        Sprite Sprite { get; }
    }
}
