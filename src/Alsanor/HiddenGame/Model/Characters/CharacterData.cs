/*
 * Asset holding a character's sprites and layout config. Sprites are found by name through a
 * case-insensitive dictionary, built on first use and rebuilt after SetSprites.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using MoodType = Alsanor.HiddenGame.Model.Player.Setting.Speaker.MoodType;

namespace Alsanor.HiddenGame.Model.Characters
{
    public class CharacterData : ScriptableObject
    {
        [SerializeField]
        private List<Sprite> _sprites = new List<Sprite>();
        public CharacterConfig Config;

        private Dictionary<string, Sprite> _spritesDictionary;

        public void SetSprites(List<Sprite> sprites)
        {
            _sprites = sprites;
            // Dropping the cached lookup makes the next SpritesDictionary read rebuild it from the
            // new list.
            _spritesDictionary = null;
        }

        private Dictionary<string, Sprite> SpritesDictionary
        {
            get
            {
                if (_spritesDictionary == null)
                {
                    _spritesDictionary = new Dictionary<string, Sprite>(System.StringComparer.OrdinalIgnoreCase);
                    // Null sprites are skipped; when two names match ignoring case, the later
                    // sprite wins.
                    foreach (Sprite sprite in _sprites.Where(i => i != null))
                    {
                        _spritesDictionary[sprite.name] = sprite;
                    }
                }
                return _spritesDictionary;
            }
        }

        public Sprite BackSprite
        {
            // Uses the indexer, so a layer id with no matching sprite throws KeyNotFoundException
            // instead of returning null.
            get { return SpritesDictionary[Config.Back.Id]; }
        }

        public Sprite FrontSprite
        {
            get { return SpritesDictionary[Config.Front.Id]; }
        }

        public Sprite GetSpriteForMood(MoodType mood)
        {
            // Looks up the mood's name in lower case, which the case-insensitive dictionary would
            // match in any case; a miss goes through GetValueOrDefault instead of the throwing
            // indexer.
            return SpritesDictionary.GetValueOrDefault(mood.ToString().ToLower());
        }
    }
}
