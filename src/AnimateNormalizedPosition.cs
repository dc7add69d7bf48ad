/*
 * Moves this object between two captured world positions by a per-axis fraction in
 * normalizedMovingPosition, recomputed every frame.
 */
using UnityEngine;

public class AnimateNormalizedPosition : MonoBehaviour
{
	private Vector3 startPos;
	private Vector3 targetPos;
	private Vector3 delta;
	private bool _playAnimation;

	[SerializeField] private Transform  startTransform = null;
	[SerializeField] private Transform  targetTransform = null;

	private bool initDone;

	[HideInInspector]
	public Vector3 normalizedMovingPosition = Vector3.zero;

	void Awake()
	{
		if(startTransform != null && targetTransform != null)
		{
			Init(startTransform, targetTransform);
		}
	}

	public void Init(Transform start, Transform target)
	{
		// The positions are copied once, so later moves of start or target are not followed until
		// Init runs again.
		startPos = start.position;
		targetPos = target.position;
		delta = targetPos - startPos;
		
		transform.position = startPos;

		initDone = true;
	}

	void Update()
	{
		if(initDone)
		{
			// Each axis scales separately: start (0,0,0), target (10,4,0) and fraction (0.5,1,0)
			// give (5,4,0). Nothing moves before Init has run.
			transform.position = startPos + new Vector3(
				delta.x * normalizedMovingPosition.x,
				delta.y * normalizedMovingPosition.y,
				delta.z * normalizedMovingPosition.z
				);
		}
	}
}
