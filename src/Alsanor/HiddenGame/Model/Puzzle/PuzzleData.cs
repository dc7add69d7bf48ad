/*
 * A ScriptableObject that holds a config string and a list of sprites. The sprites are looked up
 * by sprite name through a dictionary built on first access. SetSprites clears that cache so the
 * next read rebuilds it.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

namespace Alsanor.HiddenGame.Model.Puzzle
{
    public class PuzzleData : ScriptableObject
    {
        public string Config;

        [SerializeField]
        List<Sprite> _sprites = new List<Sprite>();
        Dictionary<string, Sprite> _spritesDictionary;

        public void SetSprites(List<Sprite> sprites)
        {
            _sprites = sprites;
            _spritesDictionary = null;
        }

        public Dictionary<string, Sprite> SpritesDictionary
        {
            get
            {
                if(_spritesDictionary == null)
                {
                    _spritesDictionary = new Dictionary<string, Sprite>();
                    // Null sprites are skipped, and a repeated sprite name keeps the last sprite
                    // in the list.
                    foreach(Sprite puzzleSprite in _sprites.Where(i => i != null))
                    {
                        _spritesDictionary[puzzleSprite.name] = puzzleSprite;
                    }
                }
                return _spritesDictionary;
            }
        }
    }
}
