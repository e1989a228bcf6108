/*
 * Reacts when a trigger is entered by one named object: it toggles, destroys and spawns objects
 * and cross-fades a random animation whose speed follows the shared run speed. Enabling the
 * object, or a call to OnSpawned, also sets the speed of a randomly chosen clip.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class doThingsWhenCollision : MonoBehaviour {
	
	
	public GameObject[] setActiveThisGameObjects;
	public GameObject[] objectsToDestroy;
	public GameObject[] deactivateGameObjects;
	public GameObject[] createObjects;
	
	public string[] Animations;
	public float animationCrossFade;
	public GameObject toPlayAnimationOn;
	
	public GameObject onCollisionWith;
	public bool DeactivateOther;
	
	public string[] onEnableAnimations;
	public string[] OnSpawnedAnimations;
	public bool queueOldAnimation;
	/// <summary>
	/// Picks one clip at random and only sets its speed to twice the run speed. It does not start
	/// playing the clip.
	/// </summary>
	void OnEnable()
	{
		if (onEnableAnimations.Length>0)
		{
			string AnimationToPlay=onEnableAnimations[Random.Range(0,onEnableAnimations.Length)];
			toPlayAnimationOn.GetComponent<Animation>()[AnimationToPlay].speed = csTempleRun.m_playerRunSpeed*2.0f;
		}

	}
	void OnSpawned()
	{
		if (OnSpawnedAnimations.Length>0)
		{
			string AnimationToPlay=OnSpawnedAnimations[Random.Range(0,OnSpawnedAnimations.Length)];
			toPlayAnimationOn.GetComponent<Animation>()[AnimationToPlay].speed = csTempleRun.m_playerRunSpeed*2.0f;
		}
		
	}
	void OnTriggerEnter(Collider other)
	{		
		// The other object's name is compared after stripping "(Clone)" and anything after it, so
		// pooled copies match the prefab named in onCollisionWith.
		if(onCollisionWith.name == Regex.Replace(other.gameObject.name, @"\(Clone\).*", string.Empty))
		{
			foreach (GameObject go in setActiveThisGameObjects)
			{
				go.SetActive(true);
			}
			
			foreach (GameObject go in deactivateGameObjects)
			{
				go.SetActive(false);
			}
			
			foreach (GameObject go in objectsToDestroy)
				Destroy(go);
			
			// The other collider's parent, not the collider itself, goes back to the pool.
			if (DeactivateOther)
				PoolManager.Pools["Pool"].Despawn(other.transform.parent.gameObject.transform);
			
			if (Animations.Length>0)
			{
				string oldClip=toPlayAnimationOn.GetComponent<Animation>().clip.name;
				string AnimationToPlay=Animations[Random.Range(0,Animations.Length)];
				toPlayAnimationOn.GetComponent<Animation>()[AnimationToPlay].speed = csTempleRun.m_playerRunSpeed*2.0f;
				toPlayAnimationOn.GetComponent<Animation>().CrossFade(AnimationToPlay,animationCrossFade);
				// When queueOldAnimation is set, the clip that was the default before the
				// cross-fade is queued to fade back in after the random one, at the same speed.
				if (oldClip!=string.Empty && queueOldAnimation)
				{
					AnimationState oldAnimation=toPlayAnimationOn.GetComponent<Animation>().CrossFadeQueued(oldClip,0.2f);
					oldAnimation.speed = csTempleRun.m_playerRunSpeed*2.0f;
				}
			}
			
			
			// Each listed prefab is spawned at this object's position with no rotation.
			foreach(GameObject go in createObjects)
				PoolManager.Pools["Pool"].Spawn(go.transform, transform.position, Quaternion.identity);
		}
	}
}
