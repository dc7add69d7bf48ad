/*
 * A swipe puzzle config with tile layers and an alpha mask stored run-length encoded. The runs
 * alternate between false and true, starting with false, so the first run counts leading false
 * entries and may be 0. The mask struct also keeps position, size and scale, and decodes the
 * booleans again on every read.
 */
using System.Collections.Generic;
using LitJson;
using Alsanor.HiddenGame.Model.HOGame.Layout;
using UnityEngine;

namespace Alsanor.HiddenGame.Model.Puzzle
{
    public class SwipePuzzleConfig : PuzzleConfig
    {
        const bool START_VALUE = false;
        public List<LayerLayout> SwipeTiles = new List<LayerLayout>();
        public AlphaMask SwipeMask = new AlphaMask();

        [System.Serializable]
        public struct AlphaMask
        {
            public int[] mask;
            public float x, y;
            public int width, height;
            public float hScale, vScale;

            [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
            public bool[] alpha
            {
                get
                {
                    return DecodeAlphaMask(mask);
                }
            }

            public void SetAlpha(bool[] alpha)
            {
                mask = EncodeAlphaMask(alpha);
            }
        }

        public static int[] EncodeAlphaMask(bool[] alphaMask)
        {
            var list = new List<int>();
            var value = START_VALUE;
            int count = 0;
            foreach(var alpha in alphaMask)
            {
                // Example: [true, true, false] encodes to [0, 2, 1], meaning no leading false,
                // then two true, then one false.
                if(value != alpha)
                {
                    list.Add(count);
                    count = 0;
                    value = !value;
                }
                count++;
            }
            // The last run is always added, so an empty input encodes to [0].
            list.Add(count);

            return list.ToArray();
        }

        public static bool[] DecodeAlphaMask(int[] alphaMask)
        {
            var alphaList = new List<bool>();

            var value = START_VALUE;
            // Zero-length runs add nothing but still flip the value, so decoding [0, 2, 1] returns
            // [true, true, false].
            foreach(int segment in alphaMask)
            {
                for(int i = 0; i < segment; i++)
                {
                    alphaList.Add(value);
                }
                value = !value;
            }
            return alphaList.ToArray();
        }
    }
}
