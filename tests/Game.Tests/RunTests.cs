/*
 * Starts the Run scene through Game and Program and checks csTempleRun through its private fields.
 * The tests cover the start menu, the cell list that builds track ahead and takes down passed
 * cells, swipes and tilt, deaths, coins, mines, bonuses, enemies, camera, water, sky, music, saved
 * levels and scenery placing. Most tests jump the player forward by setting m_playerCell and
 * m_playerProgress and running one frame, which rebuilds the cells from that point. Dangers are
 * forced by changing the CellType of a cell that is already built. Fixed seeds make each test see
 * the same random track.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Cell = csTempleRun.stCell;

/// <summary>The run scene as the program starts it: track, steering, deaths, coins, mines, bonuses, enemies, camera, water, sky and music.</summary>
public class RunTests
{
	/// <summary>
	/// Returns the runner's own list, so a list kept by a test shows later rebuilds in place, as
	/// the cell test checks with cells[0].
	/// </summary>
	static List<Cell> Cells(csTempleRun runner) { return Game.Get<List<Cell>>(runner, "m_cells"); }
	static GameObject Player(csTempleRun runner) { return Game.Get<GameObject>(runner, "m_player"); }
	/// <summary>
	/// True only while a run is on; it is false on the start menu and after a death.
	/// </summary>
	static bool Alive(csTempleRun runner) { return Game.Get<bool>(runner, "m_player_stat"); }
	static string Playing(GameObject go)
	{
		Animation anim = go.GetComponentInChildren<Animation>();
		// Gives the name of the first state that is playing, or null if none is.
		return anim.Cast<AnimationState>().Select(s => s.name).FirstOrDefault(anim.IsPlaying);
	}
	static GameObject SpawnAhead(GameObject prefab, csTempleRun runner, float ahead)
	{
		// Places a pooled copy straight ahead along world +Z; callers also add it to one of cell
		// 0's lists, like the cell's own mines, bonuses or enemies.
		return PoolManager.Pools["Pool"].Spawn(prefab.transform, Player(runner).transform.position + Vector3.forward * ahead, Quaternion.identity).gameObject;
	}

	[Fact]
	public void StartMenuWarmsUpThenStartsRunWithCameraOnPlayer()
	{
		Game.Load(1);
		Program.Execute("frames 1");
		csTempleRun runner = Game.Runner;
		// Kept so the test can show that starting a run replaces the menu's warm-up track.
		Cell menuCell = Cells(runner)[1];
		Assert.Equal(runner.m_maxCells, Cells(runner).Count);
		Assert.False(Alive(runner));
		GameObject ragdoll = Game.Get<GameObject>(runner, "m_playerRagDoll");
		// Before the start the ragdoll is parked far below the track, out of sight.
		Assert.True(ragdoll.transform.position.y < -4000f);
		Assert.Contains(Engine.buttons, b => b.Key == "Start");

		Program.Execute("click Start");
		Program.Execute("frames 1");
		// The warm-up ragdoll waits in the pool for the first death
		Assert.True(ragdoll != null && !ragdoll.activeSelf);
		GameObject player = Player(runner);
		Assert.True(Alive(runner));
		Assert.NotSame(menuCell, Cells(runner)[1]);
		Assert.Equal(runner.m_playerBaseHeight, player.transform.position.y, 3);
		Assert.Equal("run", Playing(player));
		QualatraSmoothFollow follow = Camera.main.GetComponent<QualatraSmoothFollow>();
		Assert.Same(player.transform.Find("Cube"), follow.targetCube);
		Assert.Same(player.transform.Find("character"), follow.target);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void PassedCellsAreTakenDownAndNewOnesBuiltAhead()
	{
		csTempleRun runner = Game.StartRun(2);
		List<Cell> cells = Cells(runner);
		Cell reached = cells[10];
		GameObject passedModel = cells[1].CellModel, passedCoin = cells.Take(10).SelectMany(c => c.m_coins).Last();
		// Putting the player on cell 10 makes the next frame drop cells 0 to 9 and build as many
		// new ones ahead.
		Game.Set(runner, "m_playerCell", reached);
		Game.Set(runner, "m_playerProgress", 0.1f);
		Program.Execute("frames 1");

		Assert.Same(reached, cells[0]);
		Assert.Equal(runner.m_maxCells, cells.Count);
		// Taken down through the pool, which hands them on to the new cells
		Assert.True(!passedModel.activeSelf || cells.Any(c => c.CellModel == passedModel));
		Assert.True(!passedCoin.activeSelf || cells.Any(c => c.m_coins.Contains(passedCoin)));
		// With 16 cells, old cells 10 to 15 become 0 to 5, so every cell from index 6 on is newly
		// built.
		List<Cell> built = cells.Skip(6).ToList();
		Assert.All(built, c => Assert.True(c.CellModel != null && c.CellModel.activeSelf && c.CellModel.transform.parent == runner.transform));
		Assert.Contains(built, c => c.m_coins.Count > 0);
		Assert.Contains(built, c => c.m_deco.Count > 0);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void EachCellTypeGetsItsModel()
	{
		Dictionary<csTempleRun.enCellType, string> seen = new Dictionary<csTempleRun.enCellType, string>();
		csTempleRun runner = Game.StartRun(4);
		for (int batch = 0; batch < 40; batch++)
		{
			List<Cell> cells = Cells(runner);
			foreach (Cell c in cells.Where(c => c.CellModel != null))
			{
				string model = c.CellModel.name.Replace("(Clone)", "");
				string expected = c.CellType == csTempleRun.enCellType.Run ? ((bool)Game.Call(runner, "isCornerCell", c) ? "LTile" : "ITile")
					: c.CellType == csTempleRun.enCellType.JumpGap ? "ITileBroken|Bridge2Stone_ITile"
					: c.CellType == csTempleRun.enCellType.JumpObstacle ? "ITile_ObstacleJump"
					: c.CellType == csTempleRun.enCellType.DuckObstacle ? "ITile_ObstacleDuck"
					: c.CellType == csTempleRun.enCellType.LedgeLeft ? "ITileBrokenHalf" : "ITileBrokenHalf_Left";
				Assert.Matches("^(Bridge_)?(" + expected + ")(_Replace_Right)?$", model);
				// Bridge2Stone_ITile starts with Bridge whatever the theme; any other model does
				// so exactly when the cell's theme is Bridge.
				Assert.Equal(c.CellTheme == csTempleRun.enCellTheme.Bridge || model == "Bridge2Stone_ITile", model.StartsWith("Bridge"));
				seen[c.CellType] = model;
			}
			// Moving to the next-to-last cell makes the next frame keep only the last two cells
			// and build a fresh batch, so 40 batches see many random cells.
			Game.Set(runner, "m_playerCell", cells[cells.Count - 2]);
			Game.Set(runner, "m_playerProgress", 0f);
			Program.Execute("frames 1");
		}
		// Passes only if every one of the six checked cell types came up at least once.
		Assert.Equal(6, seen.Count);
	}

	[Fact]
	public void TrackNeverCrossesItself()
	{
		csTempleRun runner = Game.StartRun(5);
		HashSet<string> ground = new HashSet<string>();
		for (int batch = 0; batch < 20; batch++)
		{
			List<Cell> cells = Cells(runner);
			foreach (Cell c in cells.Take(cells.Count - 1))
			{
				// No cell ever heads South, so the track runs only North, East or West.
				Assert.NotEqual(csTempleRun.enCellDir.South, c.CellDirection);
				// Positions are rounded to whole units, so the same square of ground gives the
				// same key.
				ground.Add(string.Format("{0:F0} {1:F0}", c.CellPosition.x, c.CellPosition.z));
			}
			Game.Set(runner, "m_playerCell", cells[cells.Count - 2]);
			Game.Set(runner, "m_playerProgress", 0f);
			Program.Execute("frames 1");
		}
		// Each batch hands over two cells to the next, every other cell stands on ground of its own
		Assert.Equal(20 * (runner.m_maxCells - 2) + 1, ground.Count);
	}

	[Fact]
	public void SwipesJumpSlideAndChooseTurnTiltLeans()
	{
		csTempleRun runner = Game.StartRun(2);
		GameObject player = Player(runner);
		Program.Execute("swipe up");
		// The jump lifts the player during the swipe command itself, before any further frames
		// run.
		Assert.True(player.transform.position.y > runner.m_playerBaseHeight + 0.5f);
		Assert.Equal("jump", Playing(player));
		Program.Execute("frames 30");
		Program.Execute("swipe down");
		Assert.True(Game.Get<float>(runner, "m_playerSlide") > 0f);
		Assert.True(Camera.main.GetComponent<QualatraSmoothFollow>().playSlideCamera > 0f);
		Assert.Equal("slide", Playing(player));
		// A right swipe only queues East as the next direction; the player keeps heading North
		// until a corner.
		Program.Execute("swipe right");
		Assert.Equal(csTempleRun.enCellDir.East, Game.Get<csTempleRun.enCellDir>(runner, "m_playerNextDirection"));
		Program.Execute("tilt 0.8");
		Program.Execute("frames 20");
		// The tilt pushes the player sideways to x above 0.5 within 20 frames, without killing it.
		Assert.True(player.transform.position.x > 0.5f);
		Assert.True(Alive(runner));
	}

	[Theory]
	[InlineData(0, 120, "Up")]
	[InlineData(0, 70, "")]
	[InlineData(0, -120, "Down")]
	[InlineData(-90, 0, "Left")]
	[InlineData(-80, 0, "")]
	[InlineData(90, 0, "Right")]
	public void SwipeNeedsItsDistance(float dx, float dy, string move)
	{
		Game.Load(1);
		Program.Execute("frames 1");
		Vector2 start = new Vector2(540f, 960f);
		// The touch begins in one frame and ends in the next at the shifted point; clearing the
		// touches afterwards keeps later frames from reading it again.
		Input.touches = new[] { new Touch { position = start, phase = TouchPhase.Began } };
		Engine.Frame();
		Input.touches = new[] { new Touch { position = start + new Vector2(dx, dy), phase = TouchPhase.Ended } };
		Engine.Frame();
		Input.touches = new Touch[0];
		Assert.Equal(move, Game.Get<string>(Game.Runner, "swipeMove"));
	}

	/// <summary>Cell 2 turns East: the turn must be chosen after the middle of straight cell 1 and by the corner's middle.</summary>
	[Theory]
	[InlineData(0, null, false)]
	[InlineData(50, "right", true)]
	[InlineData(50, "left", false)]
	[InlineData(10, "right", false)]
	public void CornersNeedTheirTurn(int framesBefore, string swipe, bool lives)
	{
		csTempleRun runner = Game.StartRun();
		List<Cell> cells = Cells(runner);
		// Both cells become plain Run cells and cell 2 heads East, which makes cell 2 a corner.
		cells[1].CellType = cells[2].CellType = csTempleRun.enCellType.Run;
		cells[2].CellDirection = csTempleRun.enCellDir.East;
		Program.Execute("frames " + framesBefore);
		if (swipe != null)
			Program.Execute("swipe " + swipe);
		// Every case runs 90 frames in all, so only the timing and direction of the swipe differ.
		Program.Execute("frames " + (90 - framesBefore));
		Assert.Equal(lives, Alive(runner));
		if (lives)
			Assert.Equal(csTempleRun.enCellDir.East, Game.Get<csTempleRun.enCellDir>(runner, "m_playerDirection"));
	}

	/// <summary>Cell 1 holds the danger; its middle comes 40 frames into the run.</summary>
	[Theory]
	[InlineData(csTempleRun.enCellType.JumpGap, null, "falls")]
	[InlineData(csTempleRun.enCellType.JumpGap, "swipe up", "lives")]
	[InlineData(csTempleRun.enCellType.JumpObstacle, null, "hit")]
	[InlineData(csTempleRun.enCellType.JumpObstacle, "swipe up", "lives")]
	[InlineData(csTempleRun.enCellType.DuckObstacle, "swipe up", "hit")]
	[InlineData(csTempleRun.enCellType.DuckObstacle, "swipe down", "lives")]
	[InlineData(csTempleRun.enCellType.LedgeLeft, "tilt 1", "falls")]
	[InlineData(csTempleRun.enCellType.LedgeLeft, "tilt -1", "lives")]
	[InlineData(csTempleRun.enCellType.LedgeRight, null, "falls")]
	[InlineData(csTempleRun.enCellType.LedgeRight, "tilt 1", "lives")]
	[InlineData(csTempleRun.enCellType.JumpObstacle, "undestructable", "lives")]
	public void DangersKillUnlessMet(csTempleRun.enCellType type, string action, string outcome)
	{
		csTempleRun runner = Game.StartRun();
		Cells(runner)[1].CellType = type;
		// The action comes 20 frames in, before the middle of cell 1 at 40, and 30 more frames
		// carry the player past it.
		Program.Execute("frames 20");
		if (action == "undestructable")
			Game.Set(runner, "m_bonusUndestructable", true);
		else if (action != null)
			Program.Execute(action);
		Program.Execute("frames 30");
		GameObject ragdoll = Game.Get<GameObject>(runner, "m_playerRagDoll");
		Assert.Equal(outcome == "lives", Alive(runner));
		// A fall leaves the player object active though dead; a hit turns it off and shows the
		// ragdoll instead.
		Assert.Equal(outcome == "falls", Player(runner).activeSelf && !Alive(runner));
		if (outcome == "hit")
			Assert.True(ragdoll.activeSelf && ragdoll.transform.Find(runner.bipName).GetComponent<Rigidbody>().velocity.z > 0f);
	}

	[Fact]
	public void DeathShowsOffPlayViewAndTryAgainStartsNewRun()
	{
		csTempleRun runner = Game.StartRun();
		Cells(runner)[1].CellType = csTempleRun.enCellType.JumpGap;
		Program.Execute("frames 60");
		Assert.False(Alive(runner));
		QualatraSmoothFollow follow = Camera.main.GetComponent<QualatraSmoothFollow>();
		Assert.True(follow.offPlay);
		Assert.Equal(follow.offPlayView, follow.transform.position.y, 3);
		// The Try again button is not shown at once after a death; 120 more frames bring it.
		Assert.DoesNotContain(Engine.buttons, b => b.Key == "Try again");
		Program.Execute("frames 120");
		Assert.StartsWith("pressed 'Try again'", Program.Execute("click Try again"));
		Assert.True(Alive(runner));
		// A new run starts with the coin count at zero.
		Assert.Equal(0, Game.Get<int>(runner, "m_coinsCollected"));
		Program.Execute("frames 1");
		Assert.False(follow.offPlay);
	}

	[Fact]
	public void CoinsInReachAreCountedShownAndSpin()
	{
		csTempleRun runner = Game.StartRun(3);
		List<GameObject> coins = Cells(runner).SelectMany(c => c.m_coins).ToList();
		// The last coin's angle is kept to show later that coins turn over time.
		float turn = coins.Last().transform.eulerAngles.y;
		Program.Execute("frames 60");
		int taken = coins.Count(c => !c.activeSelf);
		Assert.True(taken > 0);
		Assert.Equal(taken, Game.Get<int>(runner, "m_coinsCollected"));
		// Taken coins are removed from the cells' lists, so no inactive coin is left in them.
		Assert.DoesNotContain(Cells(runner).SelectMany(c => c.m_coins), c => !c.activeSelf);
		Assert.Contains(Engine.labels, l => l.Key == "Coins: " + taken);
		Assert.NotEqual(turn, coins.Last().transform.eulerAngles.y);
		Assert.True(coins.Select(c => c.name).Distinct().Count() > 1);

		// Without the variants, plain coins may take colours
		runner.m_GoldCoin2 = null;
		// Creating coins is random and may make none, so it is repeated until cell 8 has some.
		runner.changeColorCoins = true;
		Cell cell = Cells(runner)[8];
		cell.m_coins.Clear();
		while (cell.m_coins.Count == 0)
			Game.Call(runner, "CreateCoins", cell);
		Assert.All(cell.m_coins, c => Assert.NotEqual(Color.white, c.GetComponent<Renderer>().material.color));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void MineInReachExplodesAndThrowsPlayerBack(bool noRagdoll)
	{
		csTempleRun runner = Game.StartRun();
		runner.NoRagdollOnExplosion = noRagdoll;
		// After 40 frames the mine is placed 2 units ahead, and 3 frames bring the player onto it.
		Program.Execute("frames 40");
		GameObject mine = SpawnAhead(runner.m_LandMine, runner, 2f);
		Cells(runner)[0].m_mines.Add(mine);
		Vector3 at = Player(runner).transform.position;
		// Cleared so that Single below counts only the sound of this blast.
		AudioSource.playedAtPoint.Clear();
		Program.Execute("frames 3");
		Assert.False(Alive(runner));
		Assert.False(mine.activeSelf);
		Assert.Empty(Cells(runner)[0].m_mines);
		GameObject blast = GameObject.Find("Explosion(Clone)");
		Assert.True(Vector3.Distance(at, blast.transform.position) < 1f);
		Assert.Equal("explosion", AudioSource.playedAtPoint.Single().Key.name);
		GameObject ragdoll = Game.Get<GameObject>(runner, "m_playerRagDoll");
		// With NoRagdollOnExplosion set the ragdoll stays unused; otherwise it is thrown back,
		// negative z, and up.
		Assert.Equal(noRagdoll, ragdoll == null || !ragdoll.activeSelf);
		if (!noRagdoll)
		{
			Vector3 thrown = ragdoll.transform.Find(runner.bipName).GetComponent<Rigidbody>().velocity;
			Assert.True(thrown.z < 0f && thrown.y > 0f);
		}
	}

	[Theory]
	[InlineData("BonusMoreSpeed", 1.5f, "SpeedTrail")]
	[InlineData("BonusSlowSpeedDown", 0.7f, null)]
	[InlineData("BonusUndestructable", 1f, "Shield")]
	public void BonusActsForAWhile(string bonus, float speedFactor, string effect)
	{
		csTempleRun runner = Game.StartRun();
		// Each bonus prefab is read from the public field of the same name, 1.3 units ahead so the
		// next frame takes it.
		GameObject taken = SpawnAhead((GameObject)typeof(csTempleRun).GetField(bonus).GetValue(runner), runner, 1.3f);
		Cells(runner)[0].m_bonus.Add(taken);
		// The run speed is static, so the test reads the value it starts from; the bonus should
		// bring it back to that value later.
		float speed = csTempleRun.m_playerRunSpeed;
		Program.Execute("frames 1");
		Assert.False(taken.activeSelf);
		// The speed bonus scales the speed by 1.5 and the slow one by 0.7; the undestructable
		// bonus leaves it as it is.
		Assert.Equal(speed * speedFactor, csTempleRun.m_playerRunSpeed, 0.01);
		Assert.Equal(bonus == "BonusUndestructable", Game.Get<bool>(runner, "m_bonusUndestructable"));
		Transform[] shown = Player(runner).GetComponentsInChildren<Transform>();
		Assert.Equal(effect, shown.Select(t => t.name).FirstOrDefault(n => n == "SpeedTrail" || n == "Shield"));
		// A nearly spent bonus time ends the bonus on the next frame, restoring speed and taking
		// off its effect.
		Game.Set(runner, "m_bonusTime", 0.01f);
		Program.Execute("frames 1");
		Assert.Equal(speed, csTempleRun.m_playerRunSpeed, 0.01);
		Assert.False(Game.Get<bool>(runner, "m_bonusUndestructable"));
		Assert.DoesNotContain(Player(runner).GetComponentsInChildren<Transform>(), t => t.name == "SpeedTrail" || t.name == "Shield");
	}

	[Theory]
	[InlineData(false, "attack")]
	[InlineData(true, "powerattack")]
	public void EnemyInReachDiesToPlayersAttack(bool bonus, string attack)
	{
		csTempleRun runner = Game.StartRun();
		// With bonus time running, the player uses powerattack instead of attack.
		if (bonus)
			Game.Set(runner, "m_bonusTime", 3f);
		GameObject enemy = SpawnAhead(runner.Enemies[1], runner, 3f);
		Cells(runner)[0].m_enemies.Add(enemy);
		Program.Execute("frames 1");
		// The spawned enemy wears one of the two Enemy2 skins and walks or idles before it is
		// reached.
		Assert.Contains(enemy.GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture.name, new[] { "Enemy2Skin1", "Enemy2Skin2" });
		Assert.Contains(Playing(enemy), new[] { "walk", "idle" });
		Program.Execute("frames 8");
		Assert.Equal(attack, Playing(Player(runner)));
		Assert.Equal("death", Playing(enemy));
		Assert.Empty(Cells(runner)[0].m_enemies);
		Assert.True(Alive(runner));
	}

	[Fact]
	public void CameraFollowsCubeFromBehindAndAbove()
	{
		csTempleRun runner = Game.StartRun();
		Program.Execute("frames 90");
		Transform cam = Camera.main.transform, cube = Player(runner).transform.Find("Cube");
		QualatraSmoothFollow follow = cam.GetComponent<QualatraSmoothFollow>();
		// The camera sits level with the cube in x and distance units behind it in z.
		Assert.Equal(cube.position.x, cam.position.x, 2);
		Assert.Equal(cube.position.z - follow.distance, cam.position.z, 2);
		// Its height may lag below target plus height by at most 0.5.
		Assert.InRange(cam.position.y, follow.target.position.y + follow.height - 0.5f, follow.target.position.y + follow.height);
		// A dot product above 0.999 means the camera looks almost straight at the cube.
		Assert.True(Vector3.Dot(cam.forward, (cube.position - cam.position).normalized) > 0.999f);
	}

	[Fact]
	public void WaterAndSkyFollowCameraAndSkyTimeIsSet()
	{
		Game.Load(1);
		Program.Execute("frames 1");
		MobileSkySystem sky = GameObject.Find("WeatherSphere").GetComponent<MobileSkySystem>();
		// Set outside 0 to 1 so the range check shows that pressing Start assigns the sky time.
		sky.time = -1f;
		Program.Execute("click Start");
		Assert.InRange(sky.time, 0f, 1f);
		// The expected water spot uses the camera position at the end of frame 29, not frame 30.
		Program.Execute("frames 29");
		Vector3 cam = Camera.main.transform.position;
		Program.Execute("frames 1");
		csTempleRun runner = Game.Runner;
		Vector3 water = runner.waterPlane.transform.position;
		Assert.Equal(cam.x + 0.8f, water.x, 3);
		Assert.Equal(cam.z + 6f, water.z, 3);
		// The water height is waterPlaneY plus waterMovementUpDown times the sine of (1 + real
		// time) quarter turns, so it bobs between those two limits.
		Assert.Equal(runner.waterPlaneY + runner.waterMovementUpDown * Mathf.Sin((1 + Time.realtimeSinceStartup) * 90 * Mathf.PI / 180), water.y, 3);
		// The sky sphere stays over the camera at ground level.
		Assert.Equal(new Vector3(cam.x, 0f, cam.z), runner.weatherSphere.transform.position);
	}

	[Fact]
	public void MusicFadesToRunMusicAndBackOnDeath()
	{
		csTempleRun runner = Game.StartRun();
		// Index 0 plays on the menu and index 1 during the run.
		AudioSource[] music = runner.GetComponents<AudioSource>();
		Assert.True(music[0].isPlaying);
		// A gap at cell 2 gives the run time to fade to run music before the death.
		Cells(runner)[2].CellType = csTempleRun.enCellType.JumpGap;
		Program.Execute("frames 70");
		// After 70 frames only the run music plays, at full volume; 80 frames after the death the
		// first music is back at full volume.
		Assert.Equal(new[] { false, true }, music.Select(m => m.isPlaying));
		Assert.Equal(1f, music[1].volume, 3);
		Program.Execute("frames 80");
		Assert.Equal(new[] { true, false }, music.Select(m => m.isPlaying));
		Assert.Equal(1f, music[0].volume, 3);
	}

	/// <summary>
	/// One line of text per cell, so live cells and saved level cells can be compared as lists of
	/// strings.
	/// </summary>
	static string Describe(Cell c) { return c.CellType + " " + c.CellDirection + " " + c.CellPosition + " " + (c.CellModel == null ? "" : c.CellModel.name); }
	static string Describe(csTempleRun.stCellLevel c) { return c.CellType + " " + c.CellDirection + " " + c.CellPosition + " " + c.CellModel; }
	/// <summary>
	/// Returns the neighbour in the direction the cell heads; any direction other than North, East
	/// or West takes the South neighbour.
	/// </summary>
	static Cell Ahead(Cell c)
	{
		switch (c.CellDirection)
		{
		case csTempleRun.enCellDir.North: return c.NeighbourN;
		case csTempleRun.enCellDir.East: return c.NeighbourE;
		case csTempleRun.enCellDir.West: return c.NeighbourW;
		default: return c.NeighbourS;
		}
	}
	/// <summary>
	/// Puts the player at the given progress on the cell and runs one frame so the runner reacts to
	/// it.
	/// </summary>
	static void Reach(csTempleRun runner, Cell cell, float progress)
	{
		Game.Set(runner, "m_playerCell", cell);
		Game.Set(runner, "m_playerProgress", progress);
		Program.Execute("frames 1");
	}

	[Fact]
	public void SavedLevelPlaysBackCellForCellAndItsEndStartsTheNextLevel()
	{
		// Seed 3 gives a menu track with an ITileBrokenHalf_Left cell, which the saved level must
		// also keep.
		Game.Load(1, 3);
		Program.Execute("frames 1");
		csTempleRun runner = Game.Runner;
		List<Cell> cells = Cells(runner);
		List<string> saved = cells.Select(Describe).ToList();
		Assert.Contains(saved, d => d.EndsWith(" ITileBrokenHalf_Left(Clone)"));
		Program.Execute("send Runner SaveLevel");
		// With the level system on, Start replays the saved level, so the run's cells match the
		// menu's track exactly.
		Program.Execute("set Runner LevelSystemActive true");
		Program.Execute("click Start");
		Program.Execute("frames 1");
		Assert.Equal(saved, cells.Select(Describe));
		Assert.Equal(saved, runner.LevelDefinitionLevels[0].m_cellsLevel.Select(Describe));
		// Saving with fillAllPossibleLevels from level 2 leaves three levels, of 16, 19 and 21
		// cells.
		Program.Execute("set Runner levelNumberToWorkOn 2");
		Program.Execute("set Runner fillAllPossibleLevels true");
		Program.Execute("send Runner SaveLevel");
		Assert.Equal(new[] { 16, 19, 21 }, runner.LevelDefinitionLevels.Select(l => l.m_cellsLevel.Count));

		Program.Execute("set Runner levelNumberToWorkOn 1");
		Game.Call(runner, "LoadLevel");
		// Each loaded cell is the neighbour its predecessor heads into, so the level forms one
		// connected path.
		Assert.All(Enumerable.Range(1, cells.Count - 1), i => Assert.Same(cells[i], Ahead(cells[i - 1])));

		Cell last = cells.Last();
		// Reaching cell 12 makes the runner build past the level's end, adding an EndLevel cell
		// one spacing ahead of the last cell.
		Reach(runner, cells[12], 0.1f);
		Cell end = cells.Last();
		Assert.Equal(csTempleRun.enCellType.EndLevel, end.CellType);
		Assert.Same(end, Ahead(last));
		Assert.Equal(runner.m_cellSpacing, Vector3.Distance(last.CellPosition, end.CellPosition), 3);
		Assert.Equal("Tile_EndLevel(Clone)", end.CellModel.name);

		// Finishing the last cell starts level 2 alive at speed 0.85, with the first 16 cells of
		// that level.
		Reach(runner, last, 0.99f);
		Assert.Equal(2, runner.levelNumberToWorkOn);
		Assert.True(Alive(runner));
		Assert.Equal(0.85f, csTempleRun.m_playerRunSpeed, 0.01);
		Assert.Equal(runner.LevelDefinitionLevels[1].m_cellsLevel.Take(16).Select(Describe), cells.Select(Describe));
		Assert.Empty(Engine.errors);
	}

	/// <summary>
	/// Any number of "(Clone)" suffixes is stripped before the name is matched; an unknown name
	/// gives null.
	/// </summary>
	[Theory]
	[InlineData("Rock1(Clone)(Clone)", "Rock1")]
	[InlineData("LTile_Replace_Right(Clone)", "LTile_Replace_Right")]
	[InlineData("Enemy2(Clone)", "Enemy2")]
	[InlineData("Unknown(Clone)", null)]
	public void GetModelMatchesNamesWithoutClone(string name, string prefab)
	{
		Game.Load(1);
		GameObject model = (GameObject)Game.Call(Game.Runner, "getModel", name);
		Assert.Equal(prefab, model == null ? null : model.name);
	}

	[Fact]
	public void TileWallsMoveBySlicesAndSidesShowOneSceneryGroup()
	{
		csTempleRun runner = Game.StartRun(7);
		foreach (Transform tile in Cells(runner).Where(c => c.CellModel != null).Select(c => c.CellModel.transform))
			CheckPlacing(runner, tile);
		// A pooled tile placed again chooses from all its pieces, not only those shown last time
		GameObject reused = Cells(runner).First(c => c.CellModel != null && c.CellModel.name == "ITile(Clone)").CellModel;
		HashSet<string> shown = new HashSet<string>();
		for (int i = 0; i < 30; i++)
		{
			// Placing the same pooled tile 30 times must in the end show all six of its scenery
			// pieces.
			Game.Call(runner, "placeObjects", reused, runner.m_ITile);
			shown.UnionWith(CheckPlacing(runner, reused.transform));
		}
		Assert.Equal(new[] { "Bathtub", "Crate", "Cupboard", "Sink", "Stove", "Vase" }, shown.OrderBy(n => n));
		// Left scenery of no group leaves the right side free
		foreach (Properties p in reused.transform.Find("WallLeft").GetComponentsInChildren<Properties>(true))
			p.ObjectGroup = new Properties.ObjectGroups[0];
		// Only needs to run without failing when the left pieces belong to no group.
		for (int i = 0; i < 10; i++)
			Game.Call(runner, "placeObjects", reused, runner.m_ITile);
	}

	/// <summary>The rules of one placing; returns the names of the pieces shown.</summary>
	static string[] CheckPlacing(csTempleRun runner, Transform tile)
	{
		Transform left = tile.Find("WallLeft"), right = tile.Find("WallRight");
		// Each wall starts 4 units from the middle, and each rasterLength it moves inward uses a
		// slice; for example, a left wall at -4 + rasterLength leaves wallMoveRange - 1 free.
		float freeLeft = runner.wallMoveRange - (left.localPosition.x + 4f) / runner.rasterLength, freeRight = runner.wallMoveRange - (4f - right.localPosition.x) / runner.rasterLength;
		Assert.InRange(freeLeft, 0f, runner.wallMoveRange);
		Assert.InRange(freeRight, 0f, runner.wallMoveRange);
		Properties[] shownLeft = left.GetComponentsInChildren<Properties>(), shownRight = right.GetComponentsInChildren<Properties>();
		// Each side shows at most one piece, and a piece must fit in the slices its wall left
		// free.
		Assert.InRange(shownLeft.Length, 0, 1);
		Assert.InRange(shownRight.Length, 0, 1);
		Assert.All(shownLeft, p => Assert.True(p.slicesUsed <= freeLeft));
		Assert.All(shownRight, p => Assert.True(p.slicesUsed <= freeRight));
		// When both sides show a piece, both come from the same object group.
		if (shownLeft.Length == 1 && shownRight.Length == 1)
			Assert.Equal(shownLeft[0].ObjectGroup, shownRight[0].ObjectGroup);
		// Exactly one piece on the tile is not scenery.
		Assert.Single(tile.GetComponentsInChildren<Properties>(), p => p.Type != Properties.objectType.scenery);
		// The wall's material must be one of the runner's wall colours.
		Assert.Contains(left.GetComponent<Renderer>().sharedMaterial, runner.wallColor);
		return tile.GetComponentsInChildren<Properties>().Select(p => p.name).ToArray();
	}
}
