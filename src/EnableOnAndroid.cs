/*
 * Persists across scene loads and activates its target object at Start.
 */
using UnityEngine;

public class EnableOnAndroid : MonoBehaviour
{
	public GameObject target;

	private void Awake()
	{
		DontDestroyOnLoad(this.gameObject);
	}

	private void Start()
	{
		target.SetActive(true);
	}
}
