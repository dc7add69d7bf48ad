/*
 * Holds references to a pin and its two connector objects; it has no logic.
 */
using UnityEngine;

namespace Alsanor.HiddenGame.Views.GatherYourThoughts {
	public class BackgroundFrameConnection : MonoBehaviour {
		public GameObject pin;
		public GameObject connectionToNextFrame;
		public GameObject connectionToConclusion;

	}
}
