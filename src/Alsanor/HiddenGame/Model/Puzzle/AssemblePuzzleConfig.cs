/*
 * A puzzle config listing the pieces of an assembly puzzle. Each piece has a name, target and
 * start positions, a depth and the names of the pieces it connects to.
 */
using System.Collections.Generic;
using Alsanor.HiddenGame.Model.HOGame.Layout;

namespace Alsanor.HiddenGame.Model.Puzzle
{
    public class AssemblePuzzleConfig : PuzzleConfig
    {
        public List<AssemblyPiece> Pieces = new List<AssemblyPiece>();
    }
}

public class AssemblyPiece
{
    public string Name;
    public float positionX, positionY;
    public float startPosX, startPosY;
    public int depth;
    public List<string> connectedPieces = new List<string>();
}
