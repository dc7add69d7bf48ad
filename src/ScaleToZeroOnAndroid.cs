using UnityEngine;

public class ScaleToZeroOnAndroid : MonoBehaviour {
	// Use this for initialization
	void Awake () {
		// Zero scale hides the object from its first frame while it stays active.
		transform.localScale = Vector3.zero;
	}
}
