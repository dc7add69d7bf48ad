using System.Collections.Generic;
using System.Linq;
using LitJson;
using Alsanor.HiddenGame.Model.HOGame.Layout;

namespace Alsanor.HiddenGame.Model.Puzzle
{
    [System.Serializable]
    public class RotatingTile
    {
        /// <summary>
        /// Represents the directions a ConnectionPoint can face, while 0 is upwards,
        /// 1 is right, continuing clockwise
        /// </summary>
        public enum Rotation
        {
            Up,
            Right,
            Down,
            Left
        };

        /// <summary>
        /// Contains the sprite/layout of the tile, needs no rotation, since angles
        /// are calculated from EdgeConnectionPoints
        /// </summary>
        public LayerLayout Layout;

        /// <summary>
        /// Has to be true for at least one tile, babysits if the level is already finished for some reason
        /// </summary>
        public bool IsEndPoint;

        /// <summary>
        /// Current state of rotation for this tile
        /// </summary>
        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public Rotation CurrentRotation;

        /// <summary>
        /// Has to be true only if the tile is indeed merging two connected lines
        /// </summary>
        public bool ShouldBeRotatedCorrectly = true;

        /// <summary>
        /// Points of connection from the center of a tile to other tiles, 0 is a connection point to the up, 2 points down, etc.
        /// For a start- or endpoint, typical only one ConnectionPoint is necessary, for middle-parts, two or more are required,
        /// whereas 0 and 2, as well as 1 and 3 should never be both set (Lines facing the wrong way)
        /// </summary>
        public List<int> EdgeConnectionPoints = new List<int>();

        /// <summary>
        /// Not serialized, so -1 remains until the two-argument constructor sets it.
        /// </summary>
        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public int TileIndex = -1;

        public RotatingTile()
        {

        }
        public RotatingTile(LayerLayout layerLayout, int tileIndex)
        {
            this.Layout = layerLayout;
            this.TileIndex = tileIndex;
        }

        /// <summary>
        /// Returns the rotatedEdgeConnectionPoints
        /// </summary>
        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public IEnumerable<int> RotatedEdgeConnectionPoints
        {
            get
            {
                // Each point is shifted by the current rotation. For example, a point at 1 (right)
                // on a tile turned Down (2) becomes 3 (left).
                return EdgeConnectionPoints.Select(e => GetRotatedValue(e));
            }
        }

        /// <summary>
        /// Rotates the tile by delta positions, where 1 is a 90 degrees turn to the right, -1 to the left
        /// </summary>
        /// <param name="delta"></param>
        public void Rotate(int delta)
        {
            // The rotation is relative. From Left (3), Rotate(2) gives Right (1).
            CurrentRotation = (Rotation)GetRotatedValue(delta);
        }

        /// <summary>
        /// Gets a new value based on the current rotation and the parameter
        /// The parameter represents a single point in rotation, where 1 Point is the same as 90 degree rotation in a clockwise direction.
        /// -1 would mean a 90 degree rotation to the opposite direction, 2 means 180 degree rotation
        /// 0 will prompt the method to just add the status to the parameter
        /// </summary>
        /// <param name="delta"></param>
        /// <returns></returns>
        public int GetRotatedValue(int delta)
        {
            int count = System.Enum.GetValues(typeof(Rotation)).Length;
            // The double modulo keeps negative results in 0..3. For example, from Up, -1 gives (-1
            // % 4 + 4) % 4 = 3 (Left).
            return (((int)CurrentRotation + delta) % count + count) % count;
        }

        public override string ToString()
        {
            return string.Format("[RotatingTile: ShouldBeRotatedCorrectly={0}, EdgeConnectionPoints={1}, IsEndPoint={2}]", ShouldBeRotatedCorrectly, AlsanorDebug.EnumerableToString(EdgeConnectionPoints), IsEndPoint);
        }
    }
}
