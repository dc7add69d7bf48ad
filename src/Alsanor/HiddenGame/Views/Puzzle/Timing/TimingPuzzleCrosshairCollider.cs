/*
 * Reports 2D trigger enter and exit as true and false through Collision; the crosshair code drives
 * its required Animation.
 */
using UnityEngine;
using UnityEngine.UI;

using strange.extensions.signal.impl;


namespace Alsanor.HiddenGame.Views.Puzzle.Timing{
	[RequireComponent(typeof(Animation))]
	public class TimingPuzzleCrosshairCollider : MonoBehaviour{
		public Signal<bool> Collision = new Signal<bool>();
		public Image CrosshairImage;
		void OnTriggerEnter2D(){
			Collision.Dispatch(true);
		}
		void OnTriggerExit2D(Collider2D other){
			Collision.Dispatch(false);
		}
	}
}
