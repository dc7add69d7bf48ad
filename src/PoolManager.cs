/*
 * Pools inactive instances of configured prefabs, keyed by name and parented under the manager.
 * Awake builds each pool at its configured size. Get activates an instance and grows the pool by
 * one when it is empty. Release deactivates the instance and returns it to the list named by its
 * GameObject name.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Inspector-configured entry; poolSize instances are created in Awake.
/// </summary>
[System.Serializable]
public class PoolInfo{

	public string name; 
	public GameObject prefab;

	public int poolSize; 

}



public class PoolManager : MonoBehaviour {

	public List <PoolInfo> prefabs;
	Dictionary <string, PoolInfo> prefabDict = new Dictionary<string, PoolInfo> ();
	Dictionary <string, List<GameObject>> pool = new Dictionary<string, List<GameObject>> ();

	/// <summary>
	/// Scratch field written by both GetObjectFromPool and GetGameObject.
	/// </summary>
	private GameObject go;

	void Awake () {
		CreateDictionary ();
	}

	void OnDestroy(){
		prefabs.Clear();
		prefabDict.Clear();
	}

	/// <summary>
	/// An unknown name throws KeyNotFoundException.
	/// </summary>
	public GameObject Get (string prefabName) {
		return GetGameObject(prefabName);
		
	}

	/// <summary>
	/// Returns null when the instance has no T component.
	/// </summary>
	public T Get <T> (string prefabName) where T : Component {
		return GetGameObject(prefabName).GetComponent<T>();
	}

	public void Release (GameObject go) {
		ReleaseInternal(go);
	}
	

	public bool HasPrefab(string prefabName){
		return prefabDict.ContainsKey(prefabName);
	}

	#region Internal

	void CreateDictionary () {
		
		// A repeated name makes Dictionary.Add throw.
		foreach (var item in prefabs) {
			prefabDict.Add(item.name, item);
			CreatePool(item);
		}

	}
	
	void CreatePool (PoolInfo info) {
		CreatePool(info, info.poolSize);
	}

	void CreatePool (PoolInfo poolInfo, int count) {

		// create pool
		pool.Add(poolInfo.name, new List<GameObject>());

		// create as many as we have in count
		for (int i = 0; i < count; i++) {
			AddNewInstanceToPool(poolInfo);

		}
	}

	GameObject GetObjectFromPool (string prefabName) {
		// An empty pool gets one new instance, so a known name never runs out.
		if (pool[prefabName].Count < 1) {
			AddNewInstanceToPool(prefabDict[prefabName]);
		}
		// Instances are taken from the front of the list.
		go = pool[prefabName][0];
		pool[prefabName].RemoveAt(0);

		return go;
	}

	void AddNewInstanceToPool (PoolInfo poolInfo) {
		GameObject go = (Instantiate(poolInfo.prefab) as GameObject) ;
		// The name becomes the key that Release uses, so renaming an instance sends it to a
		// different list on release.
		go.name = poolInfo.name;
		go.transform.SetParent(transform, false);
		go.SetActive(false);
		pool[poolInfo.name].Add(go);
	}

	GameObject GetGameObject (string prefabName) {
		go = GetObjectFromPool(prefabName);
		go.SetActive(true);
		
		return go;
	}

	void ReleaseInternal (GameObject go) {
		// worldPositionStays false puts the object back under the manager with its local transform
		// kept.
		go.transform.SetParent(transform, false);
		go.SetActive(false);

		// create a temporaty new key incase the pool is broken
		if(!pool.ContainsKey(go.name)){
			Debug.LogError("There was an unexpected problem with the pool! Adding a new list for the key '"+go.name+"' to prevent a crash. This shouldn't be necessary.");
			pool.Add(go.name, new List<GameObject>());
		}
		pool[go.name].Add(go);

	}

	#endregion
}
