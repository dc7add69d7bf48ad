/*
 * Stores where an exported layer sits as a center point and a size, which LitJson writes and
 * reads. Corners and a Unity Rect are derived from these fields, with y growing upward. The
 * extension methods fold many layers, or the layers of many sprites, into one bounding rectangle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

namespace Alsanor.HiddenGame.Model.HOGame.Layout
{
    /// <summary>
    /// Placement of one exported art layer: its center and size in pixels, y pointing up, and its
    /// drawing order.
    /// </summary>
    [Serializable]
    public class LayerLayout
    {
        public string Id;
        public int Depth;
        public float CenterX;
        public float CenterY;
        public float Width;
        public float Height;

        public LayerLayout() { }

        public LayerLayout(string id, int depth, int centerX, int centerY, int width, int height)
        {
            Id = id;
            Depth = depth;
            CenterX = centerX;
            CenterY = centerY;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// These properties are recomputed from the fields on every read, so they are kept out of
        /// JSON in both directions.
        /// </summary>
        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public Vector2 Origin
        {
            get { return new Vector2(CenterX, CenterY); }
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public Vector2 TopLeft
        {
            // y points up, so the top edge is the center plus half the height: center (100, 50)
            // and size 40 by 20 give (80, 60).
            get { return new Vector2(CenterX - Width / 2f, CenterY + Height / 2f); }
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public Vector2 BottomLeft
        {
            get { return new Vector2(CenterX - Width / 2f, CenterY - Height / 2f); }
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public Rect Rect
        {
            // The Rect starts at the bottom-left corner; the same layer gives x 80, y 40, width 40
            // and height 20.
            get { return new Rect(CenterX - Width / 2f, CenterY - Height / 2f, Width, Height); }
        }
    }

    public static class LayerLayoutExtensions
    {
        /// <summary>
        /// Smallest rectangle holding all layers; empty for no layers.
        /// </summary>
        public static Rect GetRect(this IEnumerable<LayerLayout> layers)
        {
            // Null layers are skipped, and the list is built once because the rectangles are
            // scanned four times below.
            var rects = layers.Where(l => l != null).Select(l => l.Rect).ToList();
            if (rects.Count == 0)
            {
                return new Rect(0, 0, 0, 0);
            }

            // Rectangles (0, 0, 10, 10) and (5, -5, 10, 10) give xMin 0, yMin -5, xMax 15 and yMax
            // 10, so the result is (0, -5, 15, 15).
            float xMin = rects.Min(r => r.xMin), yMin = rects.Min(r => r.yMin);
            return new Rect(xMin, yMin, rects.Max(r => r.xMax) - xMin, rects.Max(r => r.yMax) - yMin);
        }

        /// <summary>
        /// Size of the area the sprites' layers cover together.
        /// </summary>
        public static Vector2 GetSize(this IEnumerable<LayerSprite> layerSprites)
        {
            // Null sprites are dropped here; a sprite whose Layer is null is dropped by GetRect's
            // own null filter.
            var rect = layerSprites.Where(ls => ls != null).Select(ls => ls.Layer).GetRect();
            return new Vector2(rect.width, rect.height);
        }
    }
}
