/*
 * Tracks elapsed solving time and turns it into an energy reward that falls linearly from
 * StartEnergyReward to 0. Time advances only while the model is not paused, and the model starts
 * paused.
 */
using UnityEngine;

namespace Alsanor.HiddenGame.Model.Puzzle
{
    public class PuzzleGameModel
    {
        public float TimeElapsedInSeconds;
        public int StartEnergyReward = 10;
        public float TimePerEnergy = 5;
        public bool Paused = true;

        public float CurrentEnergyReward
        {
            // Example with the defaults: after 12 seconds, 10 - 12/5 = 7.6, which EnergyReward
            // rounds up to 8; from 50 seconds on the value is 0.
            get { return Mathf.Max(0, StartEnergyReward - TimeElapsedInSeconds / TimePerEnergy); }
        }

        public int EnergyReward
        {
            get { return Mathf.CeilToInt(CurrentEnergyReward); }
        }

        /// <summary>
        /// Time after which the EnergyReward drops to 0
        /// </summary>
        public float TimeToSolveInSeconds
        {
            get { return StartEnergyReward * TimePerEnergy; }
        }

        public void UpdateElapsedTime(float deltaTime)
        {
            if(!Paused)
            {
                TimeElapsedInSeconds += deltaTime;
            }
        }
    }
}
