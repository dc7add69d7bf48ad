// Stand-in for Unity's UnityEngine.LayerMask (not Unity's code).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		private static readonly string[] _names = new string[32];
		private int _mask;

		static LayerMask()
		{
			_names[0] = "Default";
			_names[1] = "TransparentFX";
			_names[2] = "Ignore Raycast";
			_names[4] = "Water";
			_names[5] = "UI";
		}

		public int value { get { return _mask; } set { _mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask._mask; }
		public static implicit operator LayerMask(int mask) { return new LayerMask { _mask = mask }; }

		public static string LayerToName(int layer)
		{
			return layer >= 0 && layer < 32 ? _names[layer] ?? string.Empty : string.Empty;
		}

		// The project's user layers are not here: a user layer name gets the next free slot from 8 on first use.
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
			{
				return -1;
			}
			lock (_names)
			{
				int index = Array.IndexOf(_names, layerName);
				if (index >= 0)
				{
					return index;
				}
				for (int i = 8; i < 32; i++)
				{
					if (_names[i] == null)
					{
						_names[i] = layerName;
						return i;
					}
				}
			}
			return -1;
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string name in layerNames)
			{
				// For a name with no layer, NameToLayer assigns a new slot, so the name still adds
				// a bit to the mask here. Unity gives -1 for such a name and leaves it out of the
				// mask.
				int layer = NameToLayer(name);
				if (layer >= 0)
				{
					mask |= 1 << layer;
				}
			}
			return mask;
		}
	}
}
