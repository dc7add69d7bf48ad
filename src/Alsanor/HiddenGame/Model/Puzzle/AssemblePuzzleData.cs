/*
 * Puzzle data that adds collider outlines for puzzle pieces. The outlines are serialized as a list
 * and looked up by name through a dictionary that is built on first read. SetColliders clears that
 * cached dictionary, so the next read rebuilds it from the new list.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Alsanor.HiddenGame.Model.Puzzle
{
    public class AssemblePuzzleData : PuzzleData
    {
        [SerializeField]
        List<ColliderPoints> _colliders = new List<ColliderPoints>();
        Dictionary<string, ColliderPoints> _collidersDictionary;

        public void SetColliders(List<ColliderPoints> colliders)
        {
            _colliders = colliders;
            _collidersDictionary = null;
        }
        public Dictionary<string, ColliderPoints> CollidersDictionary
        {
            get
            {
                if(_collidersDictionary == null)
                {
                    _collidersDictionary = new Dictionary<string, ColliderPoints>();
                    // Null entries are skipped, and when two colliders share a name the later one
                    // wins.
                    foreach(ColliderPoints assemblyPieceCollider in _colliders.Where(c => c != null))
                    {
                        _collidersDictionary[assemblyPieceCollider.Name] = assemblyPieceCollider;
                    }
                }
                return _collidersDictionary;
            }
        }


        [System.Serializable]
        public class ColliderPoints
        {
            public string Name;
            public Vector2[] Points;
        }
    }
}
