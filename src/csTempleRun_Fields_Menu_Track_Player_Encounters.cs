/*
 * Builds a running track out of cells, moves a player along it and settles what happens at each
 * cell, between a start menu and a retry button. Start seeds the first cell and fills the track.
 * CreateNewCellsIfNeeded then extends it, either at random through CreateNextCell or from a stored
 * level definition, and spawns each cell's model and props from the pool named "Pool".
 * UpdatePlayer advances the player through m_playerCell by m_playerProgress and hands each cell's
 * middle to PassMiddle. The Update* methods for coins, mines, bonuses and enemies test the
 * distance to every spawned object. All of them share m_cells, which holds the track in order,
 * oldest first.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class csTempleRun : MonoBehaviour
{
	// Prefabs
	public GameObject m_ragdollPrefab;
	public GameObject m_playerPrefab;
	public GameObject m_ITile;
	public GameObject m_ITileBroken;
	public GameObject gapItileBrokenAnimation;
	public GameObject m_ITileBrokenHalf;
	public GameObject m_ITileBrokenHalf_Left;
	public GameObject m_ITile_ObstacleJump;
	public GameObject m_ITile_ObstacleDuck;
	public GameObject m_LTile;
	public GameObject m_LTile_Replace_Right;
	public GameObject m_Bridge_ITile;
	public GameObject m_Bridge_ITileBroken;
	public GameObject m_Bridge_ITileBrokenHalf;
	public GameObject m_Bridge_ITileBrokenHalf_Left;
	public GameObject m_Bridge_ITile_ObstacleJump;
	public GameObject m_Bridge_ITile_ObstacleDuck;
	public GameObject m_Bridge_LTile;
	public GameObject m_Bridge_LTile_Replace_Right;
	public GameObject m_Bridge2Stone_ITile;
	public GameObject Tile_EndLevel;
	public GameObject m_Rock1;
	public GameObject m_Rock2;
	public GameObject m_Rock3;
	public GameObject m_Rock4;
	public GameObject m_Column;
	public GameObject m_Tree;
	public GameObject m_Ruin1;
	public GameObject m_Ruin2;
	public GameObject m_Arch;
	public GameObject m_GoldCoin;
	public GameObject m_GoldCoin1;
	public GameObject m_GoldCoin2;
	public GameObject m_GoldCoin3;
	public GameObject m_LandMineSign;
	public GameObject m_LandMine;
	public GameObject m_Explosion;
	public GameObject planeObject;
	public GameObject BonusMoreSpeed;
	public GameObject BonusSlowSpeedDown;
	public GameObject BonusUndestructable;
	// The player's children with these names hold the effects shown while a bonus acts
	public GameObject BonusMoreSpeedStart;
	public GameObject BonusUndestructableStart;
	public GameObject[] Enemies;
	public GameObject waterPlane;
	public GameObject weatherSphere;

	// Track
	public float m_cellSpacing = 10f;
	/// <summary>
	/// Track length cap: CreateNextCell stops adding cells at this count, and the level-system loop
	/// only fills indices below it.
	/// </summary>
	public int m_maxCells = 16;
	public float m_tileBaseHeightRuin = 0f;
	public float m_tileBaseHeightBridge = -0.5f;
	public float m_coinHeight = 1f;
	public float m_playerBaseHeight = 0.5f;
	/// <summary>
	/// Base speed before any growth; UpdatePlayer moves two times the speed in cells a second, so
	/// 0.75 crosses a cell in about 0.67 s.
	/// </summary>
	public float m_playerRunSpeedStart = 0.75f;
	// Sign of the next turn; it flips with every turn so the track zigzags and never runs into itself
	public float m_lastTurnDir = 0.5f;
	public float jumpHeight = 2.7f;
	public float jumpLowHeight = 1.35f;
	public float archQuantity = 0.8f;
	public float bombQuantity = 0.2f;
	public float bombHeight = 0f;
	public float BombPositionRange = 0.3f;
	public bool bombFlexiblePosition = true;
	public Material[] bombMaterial;
	public float enemiesQuantity = 0.2f;
	public float enemiesHeight = 0.5f;
	public float bonusQuantity = 0.1f;
	public float bonusHeight = 1f;
	public float bonusUndestructableHeight;
	public float bonusSlowSpeedDownHeight;
	public float bonusMoreSpeedHeight;
	public float goldCoinX;
	public float goldCoinY;
	public float goldCoinZ;
	public bool gingerbreadRun;
	public bool changeColorCoins;
	public bool SceneryObjects = true;
	public bool NoLeftScenery;
	public float minDistanceSceneryObjects = 1f;
	public float maxDistanceSceneryObjects = 2f;
	public float heightSceneryObjects = 0f;
	public bool doNotTurnTiles;
	public bool wallsToMove = true;
	public bool SceneryOnTiles = true;
	public int wallMoveRange = 4;
	public float rasterLength = 0.5f;
	public Material[] wallColor;
	public string wallNameLeft = "WallLeft";
	public string wallNameRight = "WallRight";
	public string wallNameFront = "WallFront";

	// Player
	public bool createRagdoll = true;
	public bool NoRagdollOnExplosion;
	public float ragDollForwardForce = 1000f;
	public float ragDollUpForceExplosion = 500f;
	public string bipName = "Bip01";
	public AnimationClip[] runAnimation;
	public AnimationClip[] slideAnimation;
	public AnimationClip[] jumpAnimation;
	public AnimationClip[] lowJumpAnimation;
	public AnimationClip[] attackAnimation;
	public AnimationClip[] powerAttackAnimation;
	public AnimationClip[] EnemiesAnimation;
	public bool mecanimOn;
	public bool optimizerNoGyro;
	public bool printDebug;
	public bool mobileSkySystemUsed = true;
	public bool waterPlaneUpDownActive = true;
	public float waterPlaneY = -2f;
	public float waterMovementUpDown = 0.2f;
	public float minSwipeDistanceUpDown = 100f;
	public float minSwipeDistanceUpDownOnMove = 80f;
	public float minSwipeDistanceRightLeft = 150f;
	public float maxSwipeTime = 0.5f;
	public bool allowGoUp = true;
	public bool allowGoDown = true;
	public bool allowGoLeft = true;
	public bool allowGoRight = true;

	// Level system
	public bool LevelSystemActive;
	public List<LevelDefinitionLevel> LevelDefinitionLevels;
	public int levelNumberToWorkOn = 1;
	public bool fillAllPossibleLevels;

	// State
	private List<stCell> m_cells = new List<stCell>();
	private GameObject m_player;
	private GameObject m_playerRagDoll;
	private bool m_player_stat;
	private enCellDir m_playerDirection;
	private enCellDir m_playerNextDirection;
	private enCellDir m_previousCellDirection;
	// Seconds of sliding left; the camera reads it
	private float m_playerSlide;
	private int m_coinsCollected;
	private float m_resetTimer;
	private float barDisplay;
	private bool startMenu;
	private bool tryagainButtonPressed;
	private bool CameraSetNew;
	private QualatraSmoothFollow myCameraSmoothFollow;
	/// <summary>
	/// Index of the next stored level cell to copy; it ends one past the stored count once the
	/// EndLevel cell has been written.
	/// </summary>
	private int LoadLevelCellCount;
	private float sWidth;
	private Vector3 GUIsF;
	private Vector3 accel;
	private Vector2 startPos;
	private Vector2 startPosLeft;
	private Vector2 startPosRight;
	private Vector2 startPosUpDown;
	private float startTime;
	private string swipeMode = string.Empty;
	private string swipeMove = string.Empty;
	private bool swipeHasPhaseMove;
	private float swipeDistLeft;
	private float swipeDistRight;

	private stCell m_playerCell;
	// Share of the current cell crossed, 0 at its entry and 1 at its exit
	private float m_playerProgress;
	private float m_playerLean;
	private float m_jumpTime;
	private float m_jumpUp;
	private float m_bonusTime;
	private float m_bonusSpeed;
	private bool m_bonusUndestructable;
	private bool m_runMusic;

	private const float jumpDuration = 0.5f;
	private const float slideDuration = 0.75f;
	private const float bonusDuration = 5f;
	// Yaw of each enCellDir: North, East, West, South
	private static readonly float[] m_dirYaw = { 0f, 90f, 270f, 180f };

	void Start()
	{
		sWidth = Screen.width;
		// x holds height/1920 and y holds width/1920; on a 1080-wide screen y is 0.5625, so a
		// 400-unit button becomes 225 pixels wide.
		GUIsF = new Vector3(Screen.height / 1920f, Screen.width / 1920f, 1);
		CreateCells();
		LoadAllObjectsOnce();
		startMenu = true;
	}

	void OnGUI()
	{
		// Menu music while no player runs, run music while one does
		AudioSource[] music = GetComponents<AudioSource>();
		// Switches only when the running state changes and two sources exist: source 0 plays while
		// no player runs, source 1 while one does, and the old one is faded out over 1 s.
		if (m_player_stat != m_runMusic && music.Length > 1)
		{
			m_runMusic = m_player_stat;
			music[m_runMusic ? 1 : 0].Play();
			StartCoroutine(CrossFadeSound(music[m_runMusic ? 0 : 1], music[m_runMusic ? 1 : 0], 1f));
		}

		// A button centred horizontally, three quarters of the way down the screen.
		Rect buttonRect = new Rect(sWidth / 2 - 200 * GUIsF.y, Screen.height * 0.75f, 400 * GUIsF.y, 150 * GUIsF.x);
		if (startMenu)
		{
			if (GUI.Button(buttonRect, "Start"))
				LoadLevel();
		}
		else if (!m_player_stat)
		{
			// Try again shows only after m_resetTimer passes 2 s, and UpdatePlayer only adds to it
			// while no player runs.
			if (m_resetTimer > 2f && GUI.Button(buttonRect, "Try again"))
			{
				tryagainButtonPressed = true;
				LoadLevel();
			}
		}
		else
		{
			GUI.Label(new Rect(20 * GUIsF.y, 20 * GUIsF.x, 400 * GUIsF.y, 60 * GUIsF.x), "Coins: " + barDisplay);
		}
	}

	/*****************************************************************************************************************/

	void CreateCells()
	{
		// Seed cell at the origin heading North; forced generation grows the rest of the track
		// from it.
		m_cells.Add(new stCell(new Vector3(0f, m_tileBaseHeightRuin, 0f), enCellDir.North, enCellType.Run));
		LoadLevelCellCount = 0;
		CreateNewCellsIfNeeded(true);
	}

	void CreateNewCellsIfNeeded(bool force)
	{
		// IndexOf returns -1 while m_playerCell is null or not in the list, so a non-forced call
		// then returns at once.
		int playerIndex = m_cells.IndexOf(m_playerCell);
		// With 16 cells the track is only rebuilt once the player's index exceeds 8.
		if (!force && playerIndex <= m_cells.Count / 2)
			return;

		// Take down the cells the player has left behind
		for (int i = 0; !force && i < playerIndex; i++)
		{
			DestroyCell(m_cells[0]);
			m_cells.RemoveAt(0);
		}

		// First index that still needs models: all cells on a forced build, otherwise the index
		// just past the kept cells.
		int first = force ? 0 : m_cells.Count;
		if (LevelSystemActive)
		{
			// Stored cells in order, then one EndLevel cell a cell spacing further along the last heading
			List<stCellLevel> stored = LevelDefinitionLevels[levelNumberToWorkOn - 1].m_cellsLevel;
			// The <= lets the loop make one pass beyond the stored cells, which writes the
			// EndLevel cell.
			for (int i = first; i < m_maxCells && LoadLevelCellCount <= stored.Count; i++)
			{
				// Writing past the list end appends a placeholder, which the stored data or the
				// EndLevel branch then fills.
				if (i == m_cells.Count)
					m_cells.Add(new stCell(Vector3.zero, enCellDir.North, enCellType.Run));
				if (LoadLevelCellCount < stored.Count)
				{
					LoadLevelCell(i, levelNumberToWorkOn, LoadLevelCellCount);
				}
				else
				{
					stCell last = m_cells[i - 1], end = m_cells[i];
					// One spacing along the last cell's heading; East is yaw 90, so with spacing
					// 10 the end cell sits 10 further along x.
					end.CellPosition = last.CellPosition + Quaternion.Euler(0f, m_dirYaw[(int)last.CellDirection], 0f) * Vector3.forward * m_cellSpacing;
					end.CellDirection = last.CellDirection;
					end.CellTheme = last.CellTheme;
					end.CellType = enCellType.EndLevel;
					switch (last.CellDirection)
					{
					case enCellDir.North: last.NeighbourN = end; break;
					case enCellDir.South: last.NeighbourS = end; break;
					case enCellDir.East: last.NeighbourE = end; break;
					case enCellDir.West: last.NeighbourW = end; break;
					}
					CreateCellModel(end);
				}
				LoadLevelCellCount++;
			}
			return;
		}

		// Random mode: appends linked cells after the last one until the list holds m_maxCells.
		CreateNextCell(m_cells[m_cells.Count - 1], m_cells.Count);

		// Some straight Run cells become gaps, ledges or obstacles; never the newest, whose next neighbour is missing
		for (int i = Mathf.Max(first, 3); i < m_cells.Count - 1; i++)
		{
			stCell prev = m_cells[i - 1], cell = m_cells[i], next = m_cells[i + 1];
			// A cell only becomes special when the previous cell is plain Run, all three cells
			// share one heading, and a 30% roll passes.
			if (prev.CellType != enCellType.Run || prev.CellDirection != cell.CellDirection || next.CellDirection != cell.CellDirection || Random.value > 0.3f)
				continue;
			// The int max is exclusive, so this picks evenly among the enCellType values numbered
			// from JumpGap through LedgeRight.
			cell.CellType = (enCellType)Random.Range((int)enCellType.JumpGap, (int)enCellType.LedgeRight + 1);
			if (cell.CellType == enCellType.JumpGap && Random.value < 0.5f)
			{
				// Over a gap the track may change between stone and bridge
				enCellTheme theme = cell.CellTheme == enCellTheme.Stone ? enCellTheme.Bridge : enCellTheme.Stone;
				// Every later cell takes the new theme and its base height, for example -0.5 on a
				// bridge and 0 on stone.
				for (int j = i + 1; j < m_cells.Count; j++)
				{
					m_cells[j].CellTheme = theme;
					m_cells[j].CellPosition.y = (theme == enCellTheme.Stone ? m_tileBaseHeightRuin : m_tileBaseHeightBridge);
				}
			}
		}

		// The model is created first because CreateEnemies and CreateBonus read CellModel's name.
		for (int i = first; i < m_cells.Count; i++)
		{
			stCell cell = m_cells[i];
			CreateCellModel(cell);
			CreateScenery(cell);
			CreateLandMine(cell);
			CreateCoins(cell);
			// Enemies and bonuses read the model's name
			if (cell.CellModel == null)
				continue;
			if (Enemies.Length > 0)
				CreateEnemies(cell);
			if ((BonusMoreSpeed) || (BonusSlowSpeedDown) || (BonusUndestructable))
				CreateBonus(cell);
		}
	}

	void DestroyAllCells()
	{
		foreach (stCell cell in m_cells)
			DestroyCell(cell);
		m_cells.Clear();
	}

	void DestroyCell(stCell cell)
	{
		// Gathers every object the cell owns and despawns the non-null ones back to the pool.
		List<GameObject> spawned = new List<GameObject> { cell.CellModel, cell.DecoN, cell.DecoS, cell.DecoE, cell.DecoW };
		spawned.AddRange(cell.m_deco);
		spawned.AddRange(cell.m_coins);
		spawned.AddRange(cell.m_mines);
		spawned.AddRange(cell.m_enemies);
		spawned.AddRange(cell.m_bonus);
		foreach (GameObject obj in spawned)
		{
			if (obj != null)
				PoolManager.Pools["Pool"].Despawn(obj.transform);
		}
	}

	void killAllLights(Transform obj)
	{
		// Passing true also reaches inactive children.
		foreach (Light l in obj.GetComponentsInChildren<Light>(true))
			l.enabled = false;
	}

	void killAllParticles(Transform obj)
	{
		foreach (ParticleSystem p in obj.GetComponentsInChildren<ParticleSystem>(true))
			p.Stop();
	}

	void killAllAnimations(Transform obj)
	{
		foreach (Animation a in obj.GetComponentsInChildren<Animation>(true))
			a.Stop();
	}

	void killAllAnimationScripts(Transform obj)
	{
		foreach (csGold g in obj.GetComponentsInChildren<csGold>(true))
			g.enabled = false;
	}

	/*****************************************************************************************************************/

	void CreatePlayer()
	{
		// A player that died without a ragdoll is still out
		if (m_player != null && m_player.activeSelf)
			PoolManager.Pools["Pool"].Despawn(m_player.transform);
		// The player starts on the oldest cell, lifted to m_playerBaseHeight.
		m_playerCell = m_cells[0];
		Vector3 start = m_playerCell.CellPosition;
		start.y = m_playerBaseHeight;
		m_player = PoolManager.Pools["Pool"].Spawn(m_playerPrefab.transform, start, Quaternion.identity).gameObject;
		m_player_stat = true;
		m_playerDirection = m_playerNextDirection = m_previousCellDirection = enCellDir.North;
		// Starting at the middle means PassMiddle, which fires only when progress crosses 0.5 from
		// below, never judges the first cell.
		m_playerProgress = 0.5f;
		m_playerLean = 0f;
		m_jumpTime = 0f;
		m_playerSlide = 0f;
		// EndBonus subtracts any leftover bonus speed and clears the effects before the run speed
		// is overwritten below.
		EndBonus();
		m_playerRunSpeed = LevelSystemActive ? LevelDefinitionLevels[levelNumberToWorkOn - 1].m_playerRunSpeedStart : m_playerRunSpeedStart;
		m_coinsCollected = 0;
		Animation anim = m_player.GetComponentInChildren<Animation>();
		string run = chooseAnimation("run");
		PlayAnimation(anim, run);
		// The clip speed is twice the run speed, the same factor that drives progress, so the
		// steps keep pace with the movement.
		if (anim[run] != null)
			anim[run].speed = m_playerRunSpeed * 2.0f;
	}

	void UpdatePlayer()
	{
		if (!m_player_stat)
		{
			m_resetTimer += Time.deltaTime;
			if (myCameraSmoothFollow)
				myCameraSmoothFollow.offPlay = true;
			return;
		}

		Animation anim = m_player.GetComponentInChildren<Animation>();
		// The swipe is taken and cleared so that each swipe acts only once.
		string move = swipeMove;
		swipeMove = string.Empty;
		if (move == "Left" || move == "Right")
		{
			// Left subtracts 90 degrees: North 0 becomes -90, which Repeat turns into 270, the
			// West index; East 90 turned Right gives 180, South.
			float yaw = m_dirYaw[(int)m_playerDirection] + (move == "Left" ? -90f : 90f);
			m_playerNextDirection = (enCellDir)System.Array.IndexOf(m_dirYaw, Mathf.Repeat(yaw, 360f));
		}
		else if (move == "Up" && m_jumpTime <= 0f)
		{
			// Jumping on a JumpObstacle cell uses the lower height.
			bool low = m_playerCell.CellType == enCellType.JumpObstacle;
			m_jumpUp = low ? jumpLowHeight : jumpHeight;
			m_jumpTime = jumpDuration;
			PlayAnimation(anim, chooseAnimation(low ? "lowjump" : "jump"));
			anim.CrossFadeQueued(chooseAnimation("run"), 0.2f);
		}
		else if (move == "Down")
		{
			m_playerSlide = slideDuration;
			PlayAnimation(anim, chooseAnimation("slide"));
			anim.CrossFadeQueued(chooseAnimation("run"), 0.2f);
		}

		// gyro() adds to the lean on each call, and the lean is clamped to ±1 unit of sideways
		// offset.
		m_playerLean = Mathf.Clamp(m_playerLean + gyro(), -1f, 1f);
		m_jumpTime -= Time.deltaTime;
		m_playerSlide = Mathf.Max(0f, m_playerSlide - Time.deltaTime);
		// The timer only counts down while positive, and the bonus ends on the call that takes it
		// to zero.
		if (m_bonusTime > 0f && (m_bonusTime -= Time.deltaTime) <= 0f)
			EndBonus();
		// The speed grows by 0.005 each second, so after 100 s it is 0.5 higher.
		m_playerRunSpeed += Time.deltaTime * 0.005f;

		// Two times the run speed in cells a second, as the run clip's speed
		float before = m_playerProgress;
		// At speed 0.75 and 60 frames a second, progress gains 0.025 per frame.
		m_playerProgress += m_playerRunSpeed * 2.0f * Time.deltaTime;
		// PassMiddle can end the run, so the method returns before moving a dead player.
		if (before < 0.5f && m_playerProgress >= 0.5f)
		{
			PassMiddle(m_playerCell);
			if (!m_player_stat)
				return;
		}
		if (m_playerProgress >= 1f)
		{
			// The next cell is linked under the current cell's own heading, so at a corner this
			// follows the new heading.
			stCell next = null;
			switch (m_playerCell.CellDirection)
			{
			case enCellDir.North: next = m_playerCell.NeighbourN; break;
			case enCellDir.South: next = m_playerCell.NeighbourS; break;
			case enCellDir.East: next = m_playerCell.NeighbourE; break;
			case enCellDir.West: next = m_playerCell.NeighbourW; break;
			}
			if (next != null)
			{
				m_previousCellDirection = m_playerCell.CellDirection;
				m_playerCell = next;
				next.Visited = true;
				// Subtracting 1 instead of resetting to 0 keeps the overshoot into the next cell.
				m_playerProgress -= 1f;
				if (next.CellType == enCellType.EndLevel)
				{
					FinishLevel();
					return;
				}
			}
			else
			{
				// Off the end of the track
				NoRagDoll(false, false, null);
				return;
			}
		}

		// Into the cell along the heading it was entered with, out of it along its own
		float yawPath = m_dirYaw[(int)(m_playerProgress < 0.5f ? m_previousCellDirection : m_playerCell.CellDirection)];
		// Lean shifts the player sideways, and progress 0 puts them half a cell, 5 units at
		// spacing 10, before the centre.
		Vector3 pos = m_playerCell.CellPosition + Quaternion.Euler(0f, yawPath, 0f) * new Vector3(m_playerLean, 0f, (m_playerProgress - 0.5f) * m_cellSpacing);
		float jump = Mathf.Clamp01(1f - m_jumpTime / jumpDuration);
		// 4·j·(1−j) is 0 at the start and end of a jump and 1 halfway, so the peak is m_jumpUp;
		// with 2.7 the top is 3.2 above the ground.
		pos.y = m_playerBaseHeight + (m_jumpTime > 0f ? m_jumpUp * 4f * jump * (1f - jump) : 0f);
		m_player.transform.position = pos;
		// The body faces m_playerDirection, which PassMiddle changes only at a taken corner.
		m_player.transform.rotation = Quaternion.Euler(0f, m_dirYaw[(int)m_playerDirection], 0f);
	}

	/// <summary>
	/// The middle of a cell decides: a corner needs its heading chosen, a gap or jump obstacle a jump, a duck
	/// obstacle a slide, a ledge a lean to its solid side.
	/// </summary>
	void PassMiddle(stCell cell)
	{
		// A corner is a cell whose heading differs from the heading it was entered with.
		if (cell.CellDirection != m_previousCellDirection)
		{
			// The matching turn must be chosen before the middle, otherwise the run ends in a
			// ragdoll.
			if (m_playerNextDirection != cell.CellDirection)
			{
				DoRagDoll(true, false, null);
				return;
			}
			m_playerDirection = cell.CellDirection;
		}
		// A turn chosen on a straight cell does nothing
		m_playerNextDirection = m_playerDirection;
		// Invulnerability skips the obstacle checks below, but corners are still judged above.
		if (m_bonusUndestructable)
			return;
		switch (cell.CellType)
		{
		case enCellType.JumpGap:
			if (m_jumpTime <= 0f)
				NoRagDoll(false, false, null);
			break;
		case enCellType.JumpObstacle:
			if (m_jumpTime <= 0f)
				DoRagDoll(true, false, null);
			break;
		case enCellType.DuckObstacle:
			if (m_playerSlide <= 0f)
				DoRagDoll(true, false, null);
			break;
		case enCellType.LedgeLeft:
			// Leaning is the only answer to a ledge: the lean must pass 0.3 towards the solid
			// side, out of a range of -1 to 1.
			if (m_playerLean > -0.3f)
				NoRagDoll(false, false, null);
			break;
		case enCellType.LedgeRight:
			if (m_playerLean < 0.3f)
				NoRagDoll(false, false, null);
			break;
		}
	}

	void FinishLevel()
	{
		levelNumberToWorkOn++;
		// The next level is loaded only if it exists and has stored cells; otherwise play wraps to
		// level 1 and goes back to the menu.
		if (levelNumberToWorkOn <= LevelDefinitionLevels.Count && LevelDefinitionLevels[levelNumberToWorkOn - 1].m_cellsLevel.Count > 0)
		{
			LoadLevel();
			return;
		}
		levelNumberToWorkOn = 1;
		m_player_stat = false;
		PoolManager.Pools["Pool"].Despawn(m_player.transform);
		startMenu = true;
	}

	bool InReach(GameObject obj)
	{
		// Pickup radius is 0.15 of a cell, which is 1.5 units at spacing 10.
		return Vector3.Distance(obj.transform.position, m_player.transform.position) < m_cellSpacing * 0.15f;
	}

	void UpdateCoins()
	{
		foreach (stCell cell in m_cells)
		{
			// A copy is iterated because collected coins are removed from the list inside the
			// loop.
			foreach (GameObject coin in cell.m_coins.ToArray())
			{
				if (InReach(coin))
				{
					PoolManager.Pools["Pool"].Despawn(coin.transform);
					cell.m_coins.Remove(coin);
					m_coinsCollected++;
				}
			}
		}
	}

	void UpdateMines()
	{
		if (m_bonusUndestructable)
			return;
		foreach (stCell cell in m_cells)
		{
			// The loop returns right after removing a mine, so it never steps on over the changed
			// list.
			foreach (GameObject mine in cell.m_mines)
			{
				if (InReach(mine))
				{
					Transform explosion = PoolManager.Pools["Pool"].Spawn(m_Explosion.transform, m_player.transform.position, Quaternion.identity);
					PoolManager.Pools["Pool"].Despawn(mine.transform);
					cell.m_mines.Remove(mine);
					AudioSource sound = explosion.GetComponent<AudioSource>();
					DoRagDoll(true, true, sound ? sound.clip : null);
					return;
				}
			}
		}
	}

	void UpdateBonus()
	{
		foreach (stCell cell in m_cells)
		{
			foreach (GameObject bonus in cell.m_bonus.ToArray())
			{
				if (!InReach(bonus))
					continue;
				PoolManager.Pools["Pool"].Despawn(bonus.transform);
				cell.m_bonus.Remove(bonus);
				// Any running bonus is ended first, so a new one replaces it and bonuses never
				// stack.
				EndBonus();
				GameObject kind = getModel(bonus.name);
				m_bonusTime = bonusDuration;
				if (kind == BonusUndestructable)
				{
					m_bonusUndestructable = true;
					ShowBonus(BonusUndestructableStart, true);
				}
				else
				{
					// More speed adds 50% and slowdown takes 30%: at speed 1.0 that gives 1.5 or
					// 0.7, and the exact delta is stored for EndBonus.
					m_bonusSpeed = m_playerRunSpeed * (kind == BonusMoreSpeed ? 0.5f : -0.3f);
					m_playerRunSpeed += m_bonusSpeed;
					ShowBonus(BonusMoreSpeedStart, kind == BonusMoreSpeed);
				}
			}
		}
	}

	void EndBonus()
	{
		// Only the stored delta is taken back, so growth gained during the bonus is kept; with no
		// bonus the delta is 0 and the speed is unchanged.
		m_playerRunSpeed -= m_bonusSpeed;
		m_bonusSpeed = 0f;
		m_bonusTime = 0f;
		m_bonusUndestructable = false;
		ShowBonus(BonusMoreSpeedStart, false);
		ShowBonus(BonusUndestructableStart, false);
	}

	void ShowBonus(GameObject effect, bool show)
	{
		if (!effect)
			return;
		// Searches the whole player hierarchy, inactive parts included, for the effect's name and
		// toggles the children of each match.
		foreach (Transform child in m_player.GetComponentsInChildren<Transform>(true))
		{
			if (child.name == effect.name)
			{
				foreach (Transform child1 in child)
					child1.gameObject.SetActive(show);
			}
		}
	}

	void UpdateEnemies()
	{
		foreach (stCell cell in m_cells)
		{
			foreach (GameObject enemy in cell.m_enemies.ToArray())
			{
				if (InReach(enemy))
				{
					Animation anim = m_player.GetComponentInChildren<Animation>();
					// The power attack plays while any bonus timer runs.
					PlayAnimation(anim, chooseAnimation(m_bonusTime > 0f ? "powerattack" : "attack"));
					anim.CrossFadeQueued(chooseAnimation("run"), 0.2f);
					PlayAnimation(enemy.GetComponentInChildren<Animation>(), chooseAnimation("death"));
					// The dead enemy stays on the cell as deco until the cell is taken down
					cell.m_enemies.Remove(enemy);
					cell.m_deco.Add(enemy);
				}
			}
		}
	}
}
