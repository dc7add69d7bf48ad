using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alsanor.UguiExtensions.SpriteLibrary
{
	/// <summary>
	/// Sprites looked up by name, ignoring case.
	/// </summary>
	public class SpriteLibrary : MonoBehaviour
	{
		[SerializeField]
		private List<Sprite> _sprites = new List<Sprite>();

		private Dictionary<string, Sprite> _spritesByName;

		/// <summary>
		/// Null, with a warning, for a name the library does not hold.
		/// </summary>
		public Sprite this[string spriteName]
		{
			get
			{
				if (_spritesByName == null)
				{
					_spritesByName = new Dictionary<string, Sprite>(StringComparer.OrdinalIgnoreCase);
					foreach (var sprite in _sprites)
					{
						// A later sprite with the same name replaces the earlier one.
						if (sprite != null)
						{
							_spritesByName[sprite.name] = sprite;
						}
					}
				}

				Sprite found;
				if (spriteName == null || !_spritesByName.TryGetValue(spriteName, out found))
				{
					Debug.LogWarning(string.Format("SpriteLibrary {0} has no sprite {1}", name, spriteName));
					return null;
				}
				return found;
			}
		}
	}
}
