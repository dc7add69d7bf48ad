/*
 * A lock-pick puzzle item that holds a pin count and the order in which pins must be entered. The
 * order is not serialized and is generated at random when first needed.
 */
using System.Collections.Generic;
using LitJson;
using Alsanor.HiddenGame.Model.General;
using UnityEngine;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
    public class LockPickPuzzle : Puzzle
    {
        private List<int> _sequence;
        private int _numberOfInput = 4;
        
        public LockPickPuzzle() { }
        public LockPickPuzzle(Episode episode) : base(episode) { }
        public LockPickPuzzle(Episode episode, string id) : base(episode, id)
        {
        }
        public int NumberOfInput
        {
            get { return _numberOfInput; }
            // Assigned values are clamped into the allowed pin range; the initial 4 is not passed
            // through this clamp.
            set { _numberOfInput = Mathf.Clamp(value, Constants.GameConstants.MIN_LOCK_PINS, Constants.GameConstants.MAX_LOCK_PINS); }
        }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public List<int> Sequence
        {
            get
            {
                // A null or empty sequence is replaced by a random permutation of 0 to
                // NumberOfInput-1. Each step draws one remaining entry, since the int overload of
                // Random.Range excludes its upper bound, and then removes it, so no pin repeats.
                // For example, 4 pins could give 2, 0, 3, 1.
                if (_sequence.IsNullOrEmptyCollection())
                {
                    List<int> possibleSequenceEntries = new List<int>();
                    
                    for (int i = 0; i < NumberOfInput; i++)
                        possibleSequenceEntries.Add(i);
                    
                    _sequence = new List<int>();
                    
                    for (int i = 0; i < NumberOfInput; i++)
                    {
                        int randomIndex = Random.Range(0, possibleSequenceEntries.Count);
                        _sequence.Add(possibleSequenceEntries[randomIndex]);
                        possibleSequenceEntries.RemoveAt(randomIndex);
                    }
                }
                    
                
                return _sequence;
            }
            set { _sequence = value; }
        }
    }
}
