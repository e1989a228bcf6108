/*
 * Warms up every assigned prefab and drives the per-frame run. LoadAllObjectsOnce instantiates and
 * immediately destroys each prefab, then runs one full player and world pass with the player far
 * below its normal height, spawns an explosion, flickers the bonus effect children and ragdolls
 * the player before restoring the height. Update moves the player and reads swipes each frame.
 * While a player exists and m_player_stat is set, it binds the camera follow script once per
 * player and advances coins, mines, bonuses, enemies and cell spawning. CrossFadeSound is a
 * coroutine that fades one audio source into another.
 */
using UnityEngine;
using System.Collections;

public partial class csTempleRun : MonoBehaviour
{
	/// <summary>
	/// Each prefab field is skipped when unassigned. Every copy is destroyed again right away, so
	/// this pass leaves no extra objects behind.
	/// </summary>
	private void LoadAllObjectsOnce()
	{
		//crate all objects once for loading (not optimal, sorry)

		GameObject newObj;

		if (m_ragdollPrefab)
		{
			newObj = (GameObject)Instantiate(m_ragdollPrefab);
			Destroy(newObj);
		}
		if (m_playerPrefab)
		{
			newObj = (GameObject)Instantiate(m_playerPrefab);
			Destroy(newObj);
		}
	
		if (m_ITile)
		{
			newObj = (GameObject)Instantiate(m_ITile);
			Destroy(newObj);
		}
		if (m_ITileBroken)
		{
			newObj = (GameObject)Instantiate(m_ITileBroken);
			Destroy(newObj);
		}

		if (gapItileBrokenAnimation)
		{
			newObj = (GameObject)Instantiate(gapItileBrokenAnimation);
			Destroy(newObj);
		}

		if (m_ITileBrokenHalf)
		{
			newObj = (GameObject)Instantiate(m_ITileBrokenHalf);
			Destroy(newObj);
		}
		if (m_ITile_ObstacleJump)
		{
			newObj = (GameObject)Instantiate(m_ITile_ObstacleJump);
			Destroy(newObj);
		}
		if (m_ITile_ObstacleDuck)
		{
			newObj = (GameObject)Instantiate(m_ITile_ObstacleDuck);
			Destroy(newObj);
		}

		if (m_LTile)
		{
			newObj = (GameObject)Instantiate(m_LTile);
			Destroy(newObj);
		}
		if (m_LTile_Replace_Right)
		{
			newObj = (GameObject)Instantiate(m_LTile_Replace_Right);
			Destroy(newObj);
		}
						
		if (m_Bridge_ITile)
		{
			newObj = (GameObject)Instantiate(m_Bridge_ITile);
			Destroy(newObj);
		}
		if (m_Bridge_ITileBroken)
		{
			newObj = (GameObject)Instantiate(m_Bridge_ITileBroken);
			Destroy(newObj);
		}
		if (m_Bridge_ITileBrokenHalf)
		{
			newObj = (GameObject)Instantiate(m_Bridge_ITileBrokenHalf);
			Destroy(newObj);
		}
		if (m_Bridge_ITile_ObstacleJump)
		{
			newObj = (GameObject)Instantiate(m_Bridge_ITile_ObstacleJump);
			Destroy(newObj);
		}
		if (m_Bridge_ITile_ObstacleDuck)
		{
			newObj = (GameObject)Instantiate(m_Bridge_ITile_ObstacleDuck);
			Destroy(newObj);
		}
		if (m_Bridge_LTile)
		{
			newObj = (GameObject)Instantiate(m_Bridge_LTile);
			Destroy(newObj);
		}
		if (m_Bridge_LTile_Replace_Right)
		{
			newObj = (GameObject)Instantiate(m_Bridge_LTile_Replace_Right);
			Destroy(newObj);
		}
		
		if (m_Bridge2Stone_ITile)
		{
			newObj = (GameObject)Instantiate(m_Bridge2Stone_ITile);
			Destroy(newObj);
		}
		
		if (m_Rock1)
		{
			newObj = (GameObject)Instantiate(m_Rock1);
			Destroy(newObj);
		}
		if (m_Rock2)
		{
			newObj = (GameObject)Instantiate(m_Rock2);
			Destroy(newObj);
		}
		if (m_Rock3)
		{
			newObj = (GameObject)Instantiate(m_Rock3);
			Destroy(newObj);
		}
		if (m_Rock4)
		{
			newObj = (GameObject)Instantiate(m_Rock4);
			Destroy(newObj);
		}
		if (m_Column)
		{
			newObj = (GameObject)Instantiate(m_Column);
			Destroy(newObj);
		}
		if (m_Tree)
		{
			newObj = (GameObject)Instantiate(m_Tree);
			Destroy(newObj);
		}
		if (m_Ruin1)
		{
			newObj = (GameObject)Instantiate(m_Ruin1);
			Destroy(newObj);
		}
		if (m_Ruin2)
		{
			newObj = (GameObject)Instantiate(m_Ruin2);
			Destroy(newObj);
		}
		if (m_Arch)
		{
			newObj = (GameObject)Instantiate(m_Arch);
			Destroy(newObj);
		}
		if (m_GoldCoin)
		{
			newObj = (GameObject)Instantiate(m_GoldCoin);
			Destroy(newObj);
		}
		if (m_GoldCoin1)
		{
			newObj = (GameObject)Instantiate(m_GoldCoin1);
			Destroy(newObj);
		}
		if (m_GoldCoin2)
		{
			newObj = (GameObject)Instantiate(m_GoldCoin2);
			Destroy(newObj);
		}
		if (m_GoldCoin3)
		{
			newObj = (GameObject)Instantiate(m_GoldCoin3);
			Destroy(newObj);
		}
		
		if (m_LandMineSign)
		{
			newObj = (GameObject)Instantiate(m_LandMineSign);
			Destroy(newObj);
		}
		if (m_LandMine)
		{
			newObj = (GameObject)Instantiate(m_LandMine);
			Destroy(newObj);
		}
		if (m_Explosion)
		{
			newObj = (GameObject)Instantiate(m_Explosion);
			Destroy(newObj);
		}
		if (planeObject)
		{
			newObj = (GameObject)Instantiate(planeObject);
			Destroy(newObj);
		}
		if (BonusMoreSpeed)
		{
			newObj = (GameObject)Instantiate(BonusMoreSpeed);
			Destroy(newObj);
		}
		if (BonusSlowSpeedDown)
		{
			newObj = (GameObject)Instantiate(BonusSlowSpeedDown);
			Destroy(newObj);
		}
		if (BonusUndestructable)
		{
			newObj = (GameObject)Instantiate(BonusUndestructable);
			Destroy(newObj);
		}
		// Unlike the single prefab fields, the Enemies entries are not null-checked before
		// instantiating.
		foreach (GameObject myObj in Enemies)
		{
			newObj = (GameObject)Instantiate(myObj);
			Destroy(newObj);
		}


		// The 5000-unit drop applies only during this warm-up pass, and the saved value is written
		// back at the end of the method. Any early exit in between would leave the player base
		// height lowered.
		float savedBaseHeight = m_playerBaseHeight;
		m_playerBaseHeight -= 5000;
		CreatePlayer();
		UpdatePlayer();
		UpdateCoins();
		UpdateMines();
		CreateNewCellsIfNeeded(false);
		// This line reads m_player after CreatePlayer has run, so it depends on that call having
		// created the player.
		PoolManager.Pools["Pool"].Spawn(m_Explosion.transform, m_player.transform.position, Quaternion.identity);

		//MORE SPEED
		foreach (Transform child in m_player.GetComponentsInChildren<Transform>())
		{
			if (child.name == BonusMoreSpeedStart.name)
			{
				// Each child of the more-speed effect is switched on and straight back off, so it
				// goes through one activation and still ends up hidden.
				foreach (Transform child1 in child)
				{
					child1.gameObject.SetActive(true);
					child1.gameObject.SetActive(false);
				}
			}
		}
		//UNDESTRUCTABLE
		foreach (Transform child in m_player.GetComponentsInChildren<Transform>())
		{
			if (child.name == BonusUndestructableStart.name)
			{
				// The undestructable children go off, on and off again, so they also end up
				// inactive whatever state they started in.
				foreach (Transform child1 in child)
				{
					child1.gameObject.SetActive(false);
					child1.gameObject.SetActive(true);
					child1.gameObject.SetActive(false);
				}
			}
		}
		DoRagDoll(true, false, null); //explode/ragdoll			
		
		m_playerBaseHeight = savedBaseHeight;
	}

	void Update()
	{
		UpdatePlayer();
		checkSwipe ();
		// When there is no player or m_player_stat is false, only the player update, the swipe
		// check and the water and weather tracking below run.
		if ((m_player != null) && (m_player_stat))
		{
			// The follow script is looked up once and cached, and Camera.main must carry a
			// QualatraSmoothFollow or the next lines throw.
			if (!myCameraSmoothFollow) myCameraSmoothFollow = ((QualatraSmoothFollow) Camera.main.GetComponent(typeof(QualatraSmoothFollow)));

			// CameraSetNew is cleared whenever the player is missing, so a newly created player
			// gets its camera targets bound again on the next frame. The search only covers the
			// player's direct children.
			if (!CameraSetNew) //Must be in UPDATE (run 1 time)
			{
				foreach (Transform child in m_player.transform)
				{
					if (child.name == "Cube") myCameraSmoothFollow.targetCube = child.transform;
					if ((child.name == "Ginger") || (child.name == "stickman") || (child.name == "character")) myCameraSmoothFollow.target = child.transform;
				}
			}
			
			myCameraSmoothFollow.offPlay = false;
			myCameraSmoothFollow.playSlideCamera = m_playerSlide;
			UpdateCoins();
			UpdateMines();
			// UpdateBonus runs only when at least one of the three bonus prefabs is assigned.
			if ((BonusMoreSpeed) || (BonusSlowSpeedDown) || (BonusUndestructable)) UpdateBonus();
			// Enemies must be a non-null array, even an empty one, or reading Length throws.
			if (Enemies.Length > 0) UpdateEnemies();
			CreateNewCellsIfNeeded(false);
			barDisplay = m_coinsCollected*1.0f;
			CameraSetNew = true;
		}
		else
		{
			CameraSetNew = false;
		}
		//waterPlane
		if (waterPlane)
		{
			if (waterPlaneUpDownActive)
			{
				// The angle grows by 90 degrees per second, so one bob cycle takes 4 seconds. For
				// example, at t = 0 the angle is 90, sin is 1 and y is waterPlaneY +
				// waterMovementUpDown. realtimeSinceStartup keeps the bobbing independent of
				// Time.timeScale.
				float angleUD = (1+Time.realtimeSinceStartup)*90;
				waterPlane.transform.position = new Vector3(Camera.main.transform.position.x+0.8f, waterPlaneY+waterMovementUpDown*Mathf.Sin (angleUD*Mathf.PI/180), Camera.main.transform.position.z+6f); //(x,y,z)
			}
			else
			{
				waterPlane.transform.position = new Vector3(Camera.main.transform.position.x+0.8f, waterPlaneY, Camera.main.transform.position.z+6f); //(x,y,z)
			}
			
		}
		//weatherSphere
		if (weatherSphere)
		{
			// The sphere follows the camera in x and z only, while its height stays pinned at 0.
			weatherSphere.transform.position = new Vector3(Camera.main.transform.position.x, 0, Camera.main.transform.position.z); //(x,y,z)
		}
	
		
	}
	/// <summary>
	/// a2 may be null, which gives a plain fade-out. a2 rises toward a1's starting volume v0, not
	/// toward its own volume.
	/// </summary>
	IEnumerator CrossFadeSound(AudioSource a1, AudioSource a2, float duration) {
		float v0 = a1.volume;
		float t = 0f;
		while(t < 1) {
			// Clamp01 makes t land exactly on 1, so the loop ends and no volume goes negative. For
			// example, with duration 2 at 60 fps, t grows by about 1/120 per frame and finishes in
			// about 120 frames.
			t = Mathf.Clamp01(t + Time.deltaTime / duration);
			a1.volume = (1-t) * v0;
			if (a2 != null) {
					a2.volume = t * v0;
				}
			yield return null;
		}
		// a1 is stopped only after its volume has reached zero.
		a1.Stop();
	}
}
