/*
 * Builds and decorates the 3D tile for each track cell, turns the dying player into a ragdoll,
 * reads touch swipes and tilt input, picks animation clips, and writes generated tracks into level
 * definitions. CreateCellModel chooses a prefab and rotation from a cell's type, theme, direction
 * and neighbours, then spawns it from the shared "Pool" and hands the instance to placeObjects,
 * which shifts its side walls and switches on one random pick from each group of scenery.
 * checkSwipe leaves its result in swipeMove and keeps its start positions and swipeMode in fields
 * across frames, so it must run once per frame while a touch lasts. SaveLevel drives
 * SaveLevelFunction: for a batch it rebuilds each level in turn, copies the cells into the
 * matching definition, and restores the fields it changed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class csTempleRun : MonoBehaviour
{
	/*****************************************************************************************************************/
	void CreateCellModel(stCell cell)
	{
		// Instantiate the correct tile and put the items(Pickups, decos) on it

		GameObject modelPrefab = null;
		// Default yaw per running direction: North and South 0, East 90, West 270. Some cases
		// below override it. A cell type without a case, or a prefab field left unset, leaves
		// modelPrefab null, and then nothing is spawned.
		Quaternion modelRotation = Quaternion.identity;

		if (cell.CellDirection == enCellDir.North || cell.CellDirection == enCellDir.South)
		{
			modelRotation = Quaternion.Euler(0, 0, 0);
		}
		if (cell.CellDirection == enCellDir.East)
		{
			modelRotation = Quaternion.Euler(0, 90, 0);
		}
		if (cell.CellDirection == enCellDir.West)
		{
			modelRotation = Quaternion.Euler(0, 270, 0);
		}
		switch (cell.CellType)
		{
			case enCellType.EndLevel:
				Debug.Log("this is endlevel");
				modelPrefab = Tile_EndLevel;
				break;
			case enCellType.JumpObstacle:

				// The checks are separate ifs rather than else-if, so a theme other than Stone or
				// Bridge leaves the prefab null.
				if (cell.CellTheme == enCellTheme.Stone)
				{
					modelPrefab = m_ITile_ObstacleJump;
				}
				if (cell.CellTheme == enCellTheme.Bridge)
				{
					modelPrefab = m_Bridge_ITile_ObstacleJump;
				}
				break;
			case enCellType.DuckObstacle:
				if (cell.CellTheme == enCellTheme.Stone)
				{
					modelPrefab = m_ITile_ObstacleDuck;
				}
				if (cell.CellTheme == enCellTheme.Bridge)
				{
					modelPrefab = m_Bridge_ITile_ObstacleDuck;
				}
				break;
			case enCellType.LedgeLeft:
				if (cell.CellTheme == enCellTheme.Stone)
				{
					modelPrefab = m_ITileBrokenHalf;
				}
				if (cell.CellTheme == enCellTheme.Bridge)
				{
					modelPrefab = m_Bridge_ITileBrokenHalf;
				}
				break;
			case enCellType.LedgeRight:
				if (cell.CellTheme == enCellTheme.Stone)
				{
					// A dedicated mirrored ledge prefab is used when one is assigned. Otherwise
					// the left ledge prefab is reused, and the rotation below turns it around.
					if (m_ITileBrokenHalf_Left != null)
					{
						modelPrefab = m_ITileBrokenHalf_Left;
					}
					else
					{
						modelPrefab = m_ITileBrokenHalf;
					}
				}
				if (cell.CellTheme == enCellTheme.Bridge)
				{
					if (m_Bridge_ITileBrokenHalf_Left != null)
					{
						modelPrefab = m_Bridge_ITileBrokenHalf_Left;
					}
					else
					{
						modelPrefab = m_Bridge_ITileBrokenHalf;
					}
				}
				// The right ledge is turned 180° more than the default yaw: N/S 180, East 270,
				// West 90. doNotTurnTiles adds another 180°. For example, East gives 270 + 180 =
				// 450, which is the same as 90, the plain East yaw.
				float turnTile = 0;
				if (doNotTurnTiles)
				{
					turnTile = 180;
				}
				if (cell.CellDirection == enCellDir.North || cell.CellDirection == enCellDir.South)
				{
					modelRotation = Quaternion.Euler(0, 180 + turnTile, 0);
				}
				if (cell.CellDirection == enCellDir.East)
				{
					modelRotation = Quaternion.Euler(0, 270 + turnTile, 0);
				}
				if (cell.CellDirection == enCellDir.West)
				{
					modelRotation = Quaternion.Euler(0, 90 + turnTile, 0);
				}
				break;
			case enCellType.JumpGap:
				if (cell.CellTheme == enCellTheme.Stone)
				{
					modelPrefab = m_ITileBroken;
				}
				if (cell.CellTheme == enCellTheme.Bridge)
				{
					modelPrefab = m_Bridge_ITileBroken;
				}

				//korigiere Brückentile vor/nach Lücke
				if (((cell.CellDirection == enCellDir.North || cell.CellDirection == enCellDir.South) && cell.NeighbourN.CellTheme == enCellTheme.Bridge) ||
					((cell.CellDirection == enCellDir.East || cell.CellDirection == enCellDir.West) && cell.NeighbourE.CellTheme == enCellTheme.Bridge))
				{
					modelPrefab = m_Bridge2Stone_ITile;
				}

				break;

			case enCellType.Run:

				switch (cell.CellDirection)
				{
					case enCellDir.North:
						if (cell.NeighbourS != null)
						{ // ITile
							if (cell.CellTheme == enCellTheme.Stone)
							{
								modelPrefab = m_ITile;
							}
							else
							{
								modelPrefab = m_Bridge_ITile;
							}
							modelRotation = Quaternion.Euler(0, 0, 0);
						}
						if (cell.NeighbourW != null)
						{ //LTile
							if (cell.CellTheme == enCellTheme.Stone)
							{
								if (m_LTile_Replace_Right != null)
								{
									modelPrefab = m_LTile_Replace_Right;
								}
								else
								{
									modelPrefab = m_LTile;
								}
							}
							else
							{
								if (m_Bridge_LTile_Replace_Right != null)
								{
									modelPrefab = m_Bridge_LTile_Replace_Right;
								}
								else
								{
									modelPrefab = m_Bridge_LTile;
								}
							}
							// The extra 90° is added if either replacement corner prefab is
							// assigned, whatever this cell's theme is. It turns the right-hand
							// replacement into the same corner the plain L tile forms at 0°.
							float turnCorn = 0;
							if (m_LTile_Replace_Right != null || m_Bridge_LTile_Replace_Right != null)
							{
								turnCorn = 90;
							}
							modelRotation = Quaternion.Euler(0, turnCorn, 0);
						}
						if (cell.NeighbourE != null)
						{ //LTile
							if (cell.CellTheme == enCellTheme.Stone)
							{
								modelPrefab = m_LTile;
							}
							else
							{
								modelPrefab = m_Bridge_LTile;
							}
							modelRotation = Quaternion.Euler(0, 90, 0);
						}
						break;
					case enCellDir.East:
						if (cell.NeighbourW != null)
						{ //ITile
							if (cell.CellTheme == enCellTheme.Stone)
							{
								modelPrefab = m_ITile;
							}
							else
							{
								modelPrefab = m_Bridge_ITile;
							}
							modelRotation = Quaternion.Euler(0, 90, 0);
						}
						if (cell.NeighbourS != null)
						{//LTile
							if (cell.CellTheme == enCellTheme.Stone)
							{
								modelPrefab = m_LTile;
							}
							else
							{
								modelPrefab = m_Bridge_LTile;
							}
							modelRotation = Quaternion.Euler(0, 180, 0);
						}
						break;
					case enCellDir.West:
						if (cell.NeighbourE != null)
						{ // ITile
							if (cell.CellTheme == enCellTheme.Stone)
							{
								modelPrefab = m_ITile;
							}
							else
							{
								modelPrefab = m_Bridge_ITile;
							}
							modelRotation = Quaternion.Euler(0, 270, 0);
						}
						if (cell.NeighbourS != null)
						{//LTile
							if (cell.CellTheme == enCellTheme.Stone)
							{
								if (m_LTile_Replace_Right != null)
								{
									modelPrefab = m_LTile_Replace_Right;
								}
								else
								{
									modelPrefab = m_LTile;
								}
							}
							else
							{
								if (m_Bridge_LTile_Replace_Right != null)
								{
									modelPrefab = m_Bridge_LTile_Replace_Right;
								}
								else
								{
									modelPrefab = m_Bridge_LTile;
								}
							}
							// This mirrors the North case. The plain L tile sits at 270°, and a
							// replacement corner prefab shifts it to 0°.
							float turnCorn = 270;
							if (m_LTile_Replace_Right != null || m_Bridge_LTile_Replace_Right != null)
							{
								turnCorn = 0;
							}

							modelRotation = Quaternion.Euler(0, turnCorn, 0);
						}
						break;
				}
				break;
		}
		if (modelPrefab != null)
		{
			// The instance comes from the pool, so it may be a reused object. Its lights,
			// particles, animations and animation scripts are stripped before decoration. The
			// prefab itself is passed to placeObjects so wall offsets are measured from the
			// prefab's own layout.
			Transform cellModel = PoolManager.Pools["Pool"].Spawn(modelPrefab.transform, cell.CellPosition, modelRotation);
			GameObject tempObject = cellModel.gameObject;

			killAllLights(tempObject.transform);
			killAllParticles(tempObject.transform);
			killAllAnimations(tempObject.transform);
			killAllAnimationScripts(tempObject.transform);

			placeObjects(tempObject, modelPrefab);

			// The tile is parented under this object. SaveLevel and SaveLevelFunction later
			// destroy every child of this transform as cleanup.
			tempObject.transform.parent = this.transform;
			cell.CellModel = tempObject;
		}
	}
	/// <summary>
	/// Decorates one spawned tile. It pushes the left and right walls outward by a random number of
	/// rasterLength slices and gives every wall one shared random material. It hides all tagged
	/// scenery, minor props and posters, then shows at most one of each. Nothing changes unless
	/// wallsToMove or SceneryOnTiles is set.
	/// </summary>
	private void placeObjects(GameObject basisModel, GameObject originalModel)
	{
		// Aktivate the correct decos if we have some
		if (wallsToMove || SceneryOnTiles)
		{
			// Each side draws its own slice offset. The same number later limits which wall
			// scenery still fits in the space left between the moved wall and the range limit.
			float dislocatLS = Random.Range(0, wallMoveRange + 1);
			float dislocatRS = Random.Range(0, wallMoveRange + 1);

			List<GameObject> luckySceneryL = new List<GameObject>();

			List<GameObject> luckySceneryR = new List<GameObject>();

			List<GameObject> luckySceneryMinor = new List<GameObject>();

			List<GameObject> luckyPosterMinor = new List<GameObject>();

			int numSceL = 0;
			int numSceR = 0;
			int numSceMin = 0;
			int numPoster = 0;

			float XL = 0;
			float XR = 0;
			float tXL = 0;
			float tXR = 0;
			Material wallRanColor = null;
			// One material is drawn per tile, so all walls of a tile share a colour. It is applied
			// only inside the wallsToMove branch.
			if (wallColor.Length > 0)
			{
				wallRanColor = wallColor[Random.Range(0, wallColor.Length)];

			}
			// Base wall x positions are read from the prefab, not the instance. A reused pooled
			// instance may already have shifted walls, and reading from the prefab keeps offsets
			// from piling up.
			if (wallsToMove)
			{
				foreach (Transform wallTransform2 in originalModel.GetComponentsInChildren<Transform>(true))
				{
					if (wallTransform2.name == wallNameLeft)
					{
						tXL = wallTransform2.localPosition.x;
					}
					else if (wallTransform2.name == wallNameRight)
					{
						tXR = wallTransform2.localPosition.x;
					}
				}
			}
			foreach (Transform wallTransform in basisModel.GetComponentsInChildren(typeof(Transform), true))
			{
				if (wallsToMove)
				{
					if (wallTransform.name == wallNameLeft)
					{
						// The left wall moves toward +x and the right wall toward −x, both by
						// offset × rasterLength. For example, an offset of 2 with rasterLength 1.5
						// puts the left wall 3 units further out than in the prefab.
						XL = tXL + dislocatLS * rasterLength;
						wallTransform.localPosition = new Vector3(XL, wallTransform.localPosition.y, wallTransform.localPosition.z);

						if (SceneryOnTiles)
						{
							foreach (Transform SmallTransform in wallTransform.GetComponentsInChildren(typeof(Transform), true))
							{
								if (SmallTransform.GetComponent<Properties>())
								{
									if (SmallTransform.GetComponent<Properties>().Type.ToString() == "scenery")
									{
										SmallTransform.gameObject.SetActive(false);

										// Scenery is kept as a candidate only if it fits in the
										// slices left over. For example, wallMoveRange 3 and
										// offset 1 leave 2 slices: a piece with slicesUsed 2
										// qualifies, and one with slicesUsed 3 stays hidden.
										if (wallMoveRange - dislocatLS >= SmallTransform.GetComponent<Properties>().slicesUsed)
										{
											luckySceneryL.Add(SmallTransform.gameObject);
											numSceL++;
										}
									}
								}
							}
						}
						if (wallRanColor != null)
						{
							wallTransform.GetComponent<Renderer>().material = wallRanColor;
						}
					}
					else if (wallTransform.name == wallNameRight)
					{
						XR = tXR - dislocatRS * rasterLength;
						wallTransform.localPosition = new Vector3(XR, wallTransform.localPosition.y, wallTransform.localPosition.z);
						if (SceneryOnTiles)
						{
							foreach (Transform SmallTransform in wallTransform.GetComponentsInChildren(typeof(Transform), true))
							{
								if (SmallTransform.GetComponent<Properties>())
								{
									if (SmallTransform.GetComponent<Properties>().Type.ToString() == "scenery")
									{
										SmallTransform.gameObject.SetActive(false);

										if (wallMoveRange - dislocatRS >= SmallTransform.GetComponent<Properties>().slicesUsed)
										{
											luckySceneryR.Add(SmallTransform.gameObject);
											numSceR++;
										}
									}
								}
							}
						}
						if (wallRanColor != null)
						{
							wallTransform.GetComponent<Renderer>().material = wallRanColor;
						}
					}
					else if (wallTransform.name == wallNameFront)
					{
						if (wallRanColor != null)
						{
							wallTransform.GetComponent<Renderer>().material = wallRanColor;
						}
					}
				}
				// Every tagged object anywhere in the tile is sorted here. Anything that is
				// neither "scenery" nor "poster" goes to the minor list, and posters go to their
				// own list. Both are hidden first so only the random winner is shown later.
				// Scenery under the walls is handled only when wallsToMove is set, so with
				// SceneryOnTiles alone it is never hidden.
				if (wallTransform.GetComponent<Properties>())
				{
					if ((wallTransform.GetComponent<Properties>().Type.ToString() != "scenery") && (wallTransform.GetComponent<Properties>().Type.ToString() != "poster"))
					{
						wallTransform.gameObject.SetActive(false);
						luckySceneryMinor.Add(wallTransform.gameObject);
						numSceMin++;
					}
					else if (wallTransform.GetComponent<Properties>().Type.ToString() == "poster")
					{
						wallTransform.gameObject.SetActive(false);
						luckyPosterMinor.Add(wallTransform.gameObject);
						numPoster++;
					}
				}

			}
			string groupName = string.Empty;
			if (numSceL > 0)
			{
				// Random.Range with int bounds excludes the upper bound, so the index always falls
				// inside the list. If the chosen left piece has object groups, one group name is
				// drawn to match the right side.
				int rndGrLuckyScenery = Random.Range(0, numSceL);
				luckySceneryL[rndGrLuckyScenery].gameObject.SetActive(true);

				if (luckySceneryL[rndGrLuckyScenery].GetComponent<Properties>().ObjectGroup != null && luckySceneryL[rndGrLuckyScenery].GetComponent<Properties>().ObjectGroup.Length > 0)
				{
					groupName = luckySceneryL[rndGrLuckyScenery].GetComponent<Properties>().ObjectGroup[Random.Range(0, (luckySceneryL[rndGrLuckyScenery].GetComponent<Properties>().ObjectGroup.Length))].ToString();
				}
			}
			if (numSceR > 0)
			{
				// When a group was drawn, the right side only considers pieces sharing that group.
				// A piece is added once for each matching entry, so duplicate group entries weight
				// it more heavily. If nothing matches, the right wall shows no scenery.
				if (groupName != string.Empty)
				{
					numSceR = 0;
					List<GameObject> luckySceneryTemp = new List<GameObject>();
					foreach (GameObject SceneryObj in luckySceneryR)
					{
						if (SceneryObj.GetComponent<Properties>().ObjectGroup != null)
						{
							foreach (Properties.ObjectGroups objectsGroups in SceneryObj.GetComponent<Properties>().ObjectGroup)
							{
								if (groupName == objectsGroups.ToString())
								{
									luckySceneryTemp.Add(SceneryObj);
									numSceR++;
								}
							}
						}
					}
					if (numSceR > 0)
					{
						int rndGrLuckyScenery2 = Random.Range(0, numSceR);
						luckySceneryTemp[rndGrLuckyScenery2].gameObject.SetActive(true);
					}
				}
				else
				{
					if (luckySceneryR.Count > 0)
					{
						int rndGrLuckyScenery2 = Random.Range(0, luckySceneryR.Count);
						luckySceneryR[rndGrLuckyScenery2].gameObject.SetActive(true);
					}
				}
			}

			if (numSceMin > 0)
			{
				int rndGrLuckyScenery3 = Random.Range(0, numSceMin);
				luckySceneryMinor[rndGrLuckyScenery3].gameObject.SetActive(true);
			}

			if (numPoster > 0)
			{
				int rndGrLuckyScenery4 = Random.Range(0, numPoster);
				luckyPosterMinor[rndGrLuckyScenery4].gameObject.SetActive(true);
			}
		}
	}

	/*****************************************************************************************************************/

	/*****************************************************************************************************************/

	void DoRagDoll(bool upwardForce, bool IsLandMine, AudioClip clip)
	{
		// Do a dummy of the player that will be thrown away

		Vector3 playerAncor = m_player.transform.position;
		// Builds the throw force. Up force is 25 only when upwardForce is true. A land mine
		// reverses the forward push and shrinks it to a quarter: for example, 100 becomes −25. It
		// also swaps in ragDollUpForceExplosion.
		float pushForwardStatic = ragDollForwardForce;
		playerAncor.y += 0.25f;
		float pushUpForce = upwardForce ? 25f : 0;
		if (IsLandMine)
		{
			// Explosion is not far away
			pushForwardStatic *= -0.25f;
			pushUpForce = ragDollUpForceExplosion;
		}

		// This condition works out to createRagdoll && (!IsLandMine || !NoRagdollOnExplosion). The
		// player is despawned below whether or not a ragdoll is made.
		if ((createRagdoll) && (!IsLandMine || (!NoRagdollOnExplosion && IsLandMine && createRagdoll)))
		{
			// === Ragdoll ===
			Transform RagTransform = PoolManager.Pools["Pool"].Spawn(m_ragdollPrefab.transform, playerAncor, m_player.transform.rotation);
			m_playerRagDoll = RagTransform.gameObject;

			// Copies the pose by pairing bones with identical names between ragdoll and player.
			// Every ragdoll transform is compared with every player transform, and a name the
			// player lacks keeps the prefab pose.
			foreach (Transform ragVar in m_playerRagDoll.GetComponentsInChildren(typeof(Transform)))
			{
				foreach (Transform manVar in m_player.GetComponentsInChildren(typeof(Transform)))
				{
					if (ragVar.name == manVar.name)
					{
						ragVar.position = manVar.position;
						ragVar.rotation = manVar.rotation;
					}
				}

			}

			// The force goes only onto the bone named bipName, along the last running direction:
			// North +z, East +x, West −x. For South no force is applied.
			switch (m_previousCellDirection)
			{
				case enCellDir.North:
					m_playerRagDoll.transform.Find(bipName).GetComponent<Rigidbody>().AddForce(new Vector3(0, pushUpForce, pushForwardStatic));
					break;
				case enCellDir.East:
					m_playerRagDoll.transform.Find(bipName).GetComponent<Rigidbody>().AddForce(new Vector3(pushForwardStatic, pushUpForce, 0));
					break;
				case enCellDir.West:
					m_playerRagDoll.transform.Find(bipName).GetComponent<Rigidbody>().AddForce(new Vector3(-pushForwardStatic, pushUpForce, 0));
					break;
			}
		}
		// The sound is played at the saved anchor because the player object has already gone back
		// to the pool.
		m_player_stat = false;
		PoolManager.Pools["Pool"].Despawn(m_player.transform);

		if (clip)
		{
			AudioSource.PlayClipAtPoint(clip, playerAncor);
		}
	}

	/// <summary>
	/// Same signature as DoRagDoll so either can be called in its place. It ignores the force flags
	/// and does not despawn the player; it only plays the clip and clears m_player_stat.
	/// </summary>
	void NoRagDoll(bool upwardForce, bool IsLandMine, AudioClip clip)
	{
		if (clip)
		{
			AudioSource.PlayClipAtPoint(clip, m_player.transform.position);
		}
		m_player_stat = false;
	}

	/// <summary>
	/// A cell counts as a corner when it has a neighbour on one of its sides across the running
	/// axis. North checks East and West, and East and West check North and South. A South cell
	/// always returns false.
	/// </summary>
	bool isCornerCell(stCell cell)
	{
		// is the cell adjacent to a corner with another cell that the player goes south(east/west)?

		if (cell.CellDirection == enCellDir.North) 
		{
			if (cell.NeighbourE != null || cell.NeighbourW != null)
			{
				return true;
			}
		}
		if (cell.CellDirection == enCellDir.East) 
		{
			if (cell.NeighbourN != null || cell.NeighbourS != null)
			{
				return true;
			}
		}
		if (cell.CellDirection == enCellDir.West) 
		{
			if (cell.NeighbourN != null || cell.NeighbourS != null)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Only the first touch is read. Vertical limits scale with GUIsF.x and horizontal ones with
	/// GUIsF.y. An up or down swipe is accepted only if the finger stays within sWidth/devForDist
	/// of startPosUpDown.x; for example, sWidth 1080 allows ±108 px of sideways drift.
	/// </summary>
	void checkSwipe()
	{
		if (Input.touchCount > 0)
		{
			Touch touch = Input.touches[0];
			float swipeTime = Time.time;
			float swipeDist = 0f;
			float devForDist = 10f;
			float devForDistLeR = 10f;

			// While a turn is pending, the horizontal drift that resets the up/down anchor is
			// halved from sWidth/10 to sWidth/5... i.e. sWidth/devForDistLeR with devForDistLeR 5,
			// which makes a later vertical swipe in the same touch measured from a fresh point
			// sooner. devForDist stays 10 in both cases.
			if (m_playerDirection != m_playerNextDirection)
			{
				devForDist = 10f;
				devForDistLeR = 5f;
			}

			switch (touch.phase)
			{
				case TouchPhase.Began:
					startPos = touch.position;
					startPosLeft = touch.position;
					startPosRight = touch.position;
					startPosUpDown = touch.position;
					startTime = Time.time;
					swipeMode = "on";
					swipeMove = string.Empty;
					swipeHasPhaseMove = false;
					break;

				case TouchPhase.Ended:
					swipeTime = Time.time - startTime;
					swipeDist = (touch.position - startPos).magnitude;
					swipeDistLeft = (touch.position - startPosLeft).magnitude;
					swipeDistRight = (touch.position - startPosRight).magnitude;
					swipeMove = string.Empty;
					// On release, a vertical move past the smaller on-move threshold is enough. A
					// touch that never reported Moved is judged against minSwipeDistanceUpDown
					// instead. Vertical swipes are tested before horizontal ones, so they take
					// priority.
					if (((touch.position.y - startPosUpDown.y) > minSwipeDistanceUpDownOnMove * GUIsF.x || (!swipeHasPhaseMove && (touch.position.y - startPosUpDown.y) > minSwipeDistanceUpDown * GUIsF.x)) && allowGoUp)
					{
						if ((startPosUpDown.x + sWidth / devForDist > touch.position.x) && (startPosUpDown.x - sWidth / devForDist < touch.position.x))
						{
							swipeMove = "Up";
						}
					}
					else if (((touch.position.y - startPosUpDown.y) < -1 * minSwipeDistanceUpDownOnMove * GUIsF.x || (!swipeHasPhaseMove && (touch.position.y - startPosUpDown.y) < -1 * minSwipeDistanceUpDown * GUIsF.x)) && allowGoDown)
					{
						if ((startPosUpDown.x + sWidth / devForDist > touch.position.x) && (startPosUpDown.x - sWidth / devForDist < touch.position.x))
						{
							swipeMove = "Down";
						}
					}
					else if (((touch.position.x - startPosLeft.x) < -1 * minSwipeDistanceRightLeft * GUIsF.y || (swipeMode == "leftright" && (touch.position.x - startPosLeft.x) < 0)) && allowGoLeft)
					{
						swipeMove = "Left";
						swipeMode = "leftright";
						startPosLeft = touch.position;
						startPosRight = touch.position;
						if ((startPosUpDown.x + sWidth / devForDistLeR < touch.position.x) || (startPosUpDown.x - sWidth / devForDistLeR > touch.position.x))
						{
							startPosUpDown = touch.position;
						}
					}
					else if ((touch.position.x - startPosRight.x) > minSwipeDistanceRightLeft * GUIsF.y || (swipeMode == "leftright" && (touch.position.x - startPosRight.x) > 0))
					{
						// allowGoRight is tested inside the branch. A rightward release with right
						// disabled therefore yields no move at all, rather than falling through to
						// another direction.
						if (allowGoRight)
						{
							swipeMove = "Right";
							swipeMode = "leftright";
							startPosLeft = touch.position;
							startPosRight = touch.position;
							if ((startPosUpDown.x + sWidth / devForDistLeR < touch.position.x) || (startPosUpDown.x - sWidth / devForDistLeR > touch.position.x))
							{
								startPosUpDown = touch.position;
							}

						}
					}
					// Release always ends left/right mode, so the next touch starts over with
					// up/down allowed.
					swipeMode = string.Empty;
					break;
				case TouchPhase.Moved:
					swipeHasPhaseMove = true;
					swipeTime = Time.time - startTime;
					swipeDist = (touch.position - startPos).magnitude;
					swipeDistLeft = (touch.position - startPosLeft).magnitude;
					swipeDistRight = (touch.position - startPosRight).magnitude;
					swipeMove = string.Empty;
					// During a drag, every direction needs the swipe to be younger than
					// maxSwipeTime. Up and down are blocked once this touch has produced a left or
					// right swipe, so a sideways drag cannot turn into a jump or slide.
					if (swipeTime < maxSwipeTime && swipeDist > minSwipeDistanceUpDown * GUIsF.x
						&& (touch.position.y - startPos.y) > minSwipeDistanceUpDown * GUIsF.x && swipeMode != "leftright" && allowGoUp)
					{
						if ((startPosUpDown.x + sWidth / devForDist > touch.position.x) && (startPosUpDown.x - sWidth / devForDist < touch.position.x))
						{
							swipeMove = "Up";
						}
					}
					else if (swipeTime < maxSwipeTime && swipeDist > minSwipeDistanceUpDown * GUIsF.x
						&& (touch.position.y - startPos.y) < -1 * minSwipeDistanceUpDown * GUIsF.x && swipeMode != "leftright" && allowGoDown)
					{
						if ((startPosUpDown.x + sWidth / devForDist > touch.position.x) && (startPosUpDown.x - sWidth / devForDist < touch.position.x))
						{
							swipeMove = "Down";
						}
					}
					else if (swipeTime < maxSwipeTime
						&& ((swipeDistLeft > minSwipeDistanceRightLeft * GUIsF.y && (touch.position.x - startPosLeft.x) < -1 * minSwipeDistanceRightLeft * GUIsF.y) || (swipeMode == "leftright" && (touch.position.x - startPosLeft.x) < 0))
						&& allowGoLeft)
					{
						swipeMove = "Left";
						swipeMode = "leftright";
						startPosLeft = touch.position;
						startPosRight = touch.position;
						// If the finger has drifted far sideways from the up/down anchor, the
						// anchor moves here. A vertical flick that follows is then checked against
						// the new position.
						if ((startPosUpDown.x + sWidth / devForDistLeR < touch.position.x) || (startPosUpDown.x - sWidth / devForDistLeR > touch.position.x))
						{
							startPosUpDown = touch.position;
						}
					}
					else if (swipeTime < maxSwipeTime)
					{
						if ((swipeDistRight > minSwipeDistanceRightLeft * GUIsF.y && (touch.position.x - startPosRight.x) > minSwipeDistanceRightLeft * GUIsF.y) || (swipeMode == "leftright" && (touch.position.x - startPosRight.x) > 0))
						{
							if (allowGoRight)
							{
								swipeMove = "Right";
								swipeMode = "leftright";
								startPosLeft = touch.position;
								startPosRight = touch.position;
								if ((startPosUpDown.x + sWidth / devForDistLeR < touch.position.x) || (startPosUpDown.x - sWidth / devForDistLeR > touch.position.x))
								{
									startPosUpDown = touch.position;
								}
							}
						}
					}
					break;
			}
		}
	}

	/// <summary>
	/// Turns the device's sideways tilt into a per-frame steering amount. Tilt inside ±2·deltaTime
	/// resets the smoothed value to zero at once; for example, at 60 fps the dead zone is about
	/// ±0.033. Outside it, accel eases toward the reading with factor 5·deltaTime.
	/// </summary>
	private float gyro()
	{
		if (optimizerNoGyro)
		{
			return 0.0f;
		}
		float rotationSensitve = 8.0f;
		float damp = 5.0f;
		Vector3 newAccel;
		newAccel = new Vector3();
		if (Input.acceleration.x > 2 * Time.deltaTime || Input.acceleration.x < -2 * Time.deltaTime)
		{
			newAccel = Input.acceleration;
		}
		else
		{
			accel = newAccel;
		}
		accel = Vector3.Lerp(accel, newAccel, damp * Time.deltaTime);
		// The axes are swapped, and the vector is clamped to unit length using both tilt axes.
		// Only accel.x survives in the result. For example, a steady 0.5 x tilt at 60 fps returns
		// about 0.5 × 8 × 0.0167 ≈ 0.067.
		Vector3 fixedAcceleration = new Vector3(-accel.y, accel.x, 0.0f);
		if (fixedAcceleration.sqrMagnitude > 1.0f)
		{
			fixedAcceleration.Normalize();
		}

		return fixedAcceleration.y * rotationSensitve * Time.deltaTime;
	}

	/// <summary>
	/// Returns the name of a random clip from the array for the requested action, or a fixed name
	/// when that array is empty. "lowjump" falls back to "jump", "slide" to "slide_fake", and
	/// "death" draws from EnemiesAnimation. An unknown type gives an empty string.
	/// </summary>
	string chooseAnimation(string animationType)
	{
		if (animationType == "run")
		{
			if (runAnimation.Length == 0)
			{
				return "run";
			}
			return runAnimation[Random.Range(0, runAnimation.Length)].name;
		}
		else if (animationType == "slide")
		{
			if (slideAnimation.Length == 0)
			{
				return "slide_fake";
			}
			return slideAnimation[Random.Range(0, slideAnimation.Length)].name;
		}
		else if (animationType == "jump")
		{
			if (jumpAnimation.Length == 0)
			{
				return "jump";
			}
			return jumpAnimation[Random.Range(0, jumpAnimation.Length)].name;
		}
		else if (animationType == "lowjump")
		{
			if (lowJumpAnimation.Length == 0)
			{
				return "jump";
			}
			return lowJumpAnimation[Random.Range(0, lowJumpAnimation.Length)].name;
		}
		else if (animationType == "attack")
		{
			if (attackAnimation.Length == 0)
			{
				return "attack";
			}
			return attackAnimation[Random.Range(0, attackAnimation.Length)].name;
		}
		else if (animationType == "powerattack")
		{
			if (powerAttackAnimation.Length == 0)
			{
				return "powerattack";
			}
			return powerAttackAnimation[Random.Range(0, powerAttackAnimation.Length)].name;
		}
		else if (animationType == "death")
		{
			if (EnemiesAnimation.Length == 0)
			{
				return "death";
			}
			return EnemiesAnimation[Random.Range(0, EnemiesAnimation.Length)].name;
		}
		else
		{
			return string.Empty;
		}
	}

	/// <summary>
	/// Plays the clip only through the legacy Animation component. With mecanimOn the call just
	/// logs and plays nothing.
	/// </summary>
	void PlayAnimation(Animation myAnimation, string animationName)
	{
		if (!mecanimOn)
			myAnimation.Play(animationName);
		else
		{
			Debug.Log("########################## Do Mecanim");
		}
	}

	void SaveLevel()
	{
		// Batch mode rebuilds and stores every level from levelNumberToWorkOn to the end of
		// LevelDefinitionLevels. The cell limit, the current level number and LevelSystemActive
		// are saved first and restored afterward.
		if (fillAllPossibleLevels)
		{
			if (printDebug) Debug.Log("Start with Level " + levelNumberToWorkOn);

			int levelNumCount = 1;
			int maxCellsTemp = m_maxCells;
			int levelNumberToWorkOnTemp = levelNumberToWorkOn;
			bool LevelSystemActiveTemp = LevelSystemActive;
			LevelSystemActive = false;
			Debug.Log("Apply all changes -> save Prefab of RUN");
			DestroyAllCells();
			foreach (Transform child in transform)
			{
				Destroy(child.gameObject);
			}
			foreach (LevelDefinitionLevel levelDefOn in LevelDefinitionLevels)
			{
				// levelNumCount is the 1-based index of the definition. After the first match,
				// levelNumberToWorkOn rises by one in step with it, so every later definition is
				// processed too.
				if (levelNumberToWorkOn <= levelNumCount)
				{
					// Track length grows with the level: level 3 gets 15 + 6 = 21 cells.
					// SaveLevelFunction reads levelNumberToWorkOn, so it must run before the
					// increment below.
					m_maxCells = 15 + (levelNumberToWorkOn * 2);
					LoadLevel();

					SaveLevelFunction();
					// Start speed rises by 0.05 per level number. Only definitions after the tenth
					// get a random dayTime between 0 and 1.
					levelDefOn.m_playerRunSpeedStart = m_playerRunSpeedStart + levelNumberToWorkOn * 0.05f;
					if (levelNumCount > 10)
					{
						levelDefOn.dayTime = Random.Range(0f, 1f);
					}
					levelNumberToWorkOn++;
				}
				levelNumCount++;
			}
			m_maxCells = maxCellsTemp;
			levelNumberToWorkOn = levelNumberToWorkOnTemp;
			LevelSystemActive = LevelSystemActiveTemp;

			// Cleanup
			DestroyAllCells();
			foreach (Transform child in transform)
			{
				Destroy(child.gameObject);
			}
		}
		else
		{
			SaveLevelFunction();
		}
	}

	/// <summary>
	/// Appends one stCellLevel per current cell to definition levelNumberToWorkOn − 1, so the level
	/// number is 1-based. Prefabs are stored by name, alongside world-space rotation and position.
	/// </summary>
	void SaveLevelFunction()
	{
		Debug.Log("*************** Save Level " + levelNumberToWorkOn);
		int countCellsOn = 0;
		foreach (stCell oldCell in m_cells)
		{
			stCellLevel LevelCellOn = new stCellLevel(Vector3.zero, enCellDir.North, enCellType.Run);
			LevelDefinitionLevels[levelNumberToWorkOn - 1].m_cellsLevel.Add(LevelCellOn);
			// Entry countCellsOn is the one just added only while m_cellsLevel was empty when
			// saving began.
			stCellLevel newCellLevel = LevelDefinitionLevels[levelNumberToWorkOn - 1].m_cellsLevel[countCellsOn];
			newCellLevel.CellDirection = oldCell.CellDirection;
			if (oldCell.CellModel != null)
			{
				newCellLevel.CellModel = oldCell.CellModel.name;
				newCellLevel.CellRotation = oldCell.CellModel.transform.rotation;
			}

			newCellLevel.CellPosition = oldCell.CellPosition;
			newCellLevel.CellTheme = oldCell.CellTheme;
			newCellLevel.CellType = oldCell.CellType;

			if (oldCell.DecoE != null)
			{
				newCellLevel.DecoE = oldCell.DecoE.name;
				newCellLevel.DecoERotation = oldCell.DecoE.transform.rotation;
				newCellLevel.DecoEPosition = oldCell.DecoE.transform.position;
			}
			if (oldCell.DecoN != null)
			{
				newCellLevel.DecoN = oldCell.DecoN.name;
				newCellLevel.DecoNRotation = oldCell.DecoN.transform.rotation;
				newCellLevel.DecoNPosition = oldCell.DecoN.transform.position;
			}
			if (oldCell.DecoS != null)
			{
				newCellLevel.DecoS = oldCell.DecoS.name;
				newCellLevel.DecoSRotation = oldCell.DecoS.transform.rotation;
				newCellLevel.DecoSPosition = oldCell.DecoS.transform.position;
			}
			if (oldCell.DecoW != null)
			{
				newCellLevel.DecoW = oldCell.DecoW.name;
				newCellLevel.DecoWRotation = oldCell.DecoW.transform.rotation;
				newCellLevel.DecoWPosition = oldCell.DecoW.transform.position;
			}
			newCellLevel.Visited = false;

			// For each item kind, the name, rotation and position lists grow together. Index i in
			// all three describes the same object.
			foreach (GameObject oneDeco in oldCell.m_deco)
			{
				newCellLevel.m_deco.Add(oneDeco.name);
				newCellLevel.m_decoRotation.Add(oneDeco.transform.rotation);
				newCellLevel.m_decoPosition.Add(oneDeco.transform.position);
			}
			foreach (GameObject oneCoin in oldCell.m_coins)
			{
				newCellLevel.m_coins.Add(oneCoin.name);
				newCellLevel.m_coinsRotation.Add(oneCoin.transform.rotation);
				newCellLevel.m_coinsPosition.Add(oneCoin.transform.position);
			}
			foreach (GameObject oneMine in oldCell.m_mines)
			{
				newCellLevel.m_mines.Add(oneMine.name);
				newCellLevel.m_minesRotation.Add(oneMine.transform.rotation);
				newCellLevel.m_minesPosition.Add(oneMine.transform.position);
			}
			foreach (GameObject oneEnemy in oldCell.m_enemies)
			{
				newCellLevel.m_enemies.Add(oneEnemy.name);
				newCellLevel.m_enemiesRotation.Add(oneEnemy.transform.rotation);
				newCellLevel.m_enemiesPosition.Add(oneEnemy.transform.position);
			}
			foreach (GameObject oneBonus in oldCell.m_bonus)
			{
				newCellLevel.m_bonus.Add(oneBonus.name);
				newCellLevel.m_bonusRotation.Add(oneBonus.transform.rotation);
				newCellLevel.m_bonusPosition.Add(oneBonus.transform.position);
			}
			countCellsOn++;
		}
		// Cleanup
		foreach (Transform child in transform)
		{
			Destroy(child.gameObject);
		}
	}
	/*****************************************************************************************************************/
}
