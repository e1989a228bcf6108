// Small working replacement for the PoolManager plug-in: named pools that reuse despawned copies of prefabs.
using System.Collections.Generic;
using UnityEngine;

public static class PoolManager
{
	public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
}

/// <summary>Registers itself under poolName while it lives; spawned copies are kept under its transform.</summary>
public class SpawnPool : MonoBehaviour
{
	public string poolName = "Pool";
	readonly Dictionary<Transform, List<Transform>> instances = new Dictionary<Transform, List<Transform>>();

	void Awake() { PoolManager.Pools[poolName] = this; }
	void OnDestroy()
	{
		SpawnPool registered;
		if (PoolManager.Pools.TryGetValue(poolName, out registered) && registered == this) PoolManager.Pools.Remove(poolName);
	}

	/// <summary>Reuses an inactive copy of prefab, else makes one; places and activates it, then sends it "OnSpawned".</summary>
	public Transform Spawn(Transform prefab, Vector3 position, Quaternion rotation)
	{
		List<Transform> list;
		if (!instances.TryGetValue(prefab, out list)) instances[prefab] = list = new List<Transform>();
		list.RemoveAll(t => t == null);
		Transform inst = list.Find(t => !t.gameObject.activeSelf);
		if (inst == null)
		{
			inst = ((GameObject)Instantiate(prefab.gameObject, position, rotation)).transform;
			inst.parent = transform;
			list.Add(inst);
		}
		inst.position = position;
		inst.rotation = rotation;
		inst.gameObject.SetActive(true);
		inst.gameObject.SendMessage("OnSpawned");
		return inst;
	}

	/// <summary>Deactivates a copy for reuse; a destroyed one is dropped.</summary>
	public void Despawn(Transform instance)
	{
		if (instance == null) return;
		instance.gameObject.SetActive(false);
	}
}
