/*
 * Builds the two scenes Engine knows by index. Intro holds a movie object with its
 * cinemaController, plus 31 frame textures put into Resources. Run holds the pool, both cameras,
 * and a runner whose csTempleRun fields point at the tile, prop, coin, bonus and enemy templates.
 * Objects made through Prefab also go into a static list, which Run empties into Engine.Prefab at
 * its end, so every template, including those made inside Tile or Breakable, must exist before
 * that loop.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The two scenes the editor would hold, built from blank placeholders: no art, only named textures,
/// materials, clips and boxes. Prefabs are built like scene objects and then taken out of the scene.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Shared by all builders: Prefab appends to it, and Run drains and clears it. Intro never
	/// calls Prefab, so it leaves the list empty.
	/// </summary>
	static readonly List<GameObject> prefabs = new List<GameObject>();

	public static void Register()
	{
		// Index 0 is the one Program loads first; cinema.nextLevelNumber below holds 1, the index
		// given to Run here.
		Engine.AddScene(0, "Intro", Intro);
		Engine.AddScene(1, "Run", Run);
	}

	static void Intro()
	{
		GameObject movie = Make("Movie");
		Look(movie, "Movie");
		AudioSource sound = movie.AddComponent<AudioSource>();
		sound.clip = new AudioClip { name = "movie" };
		sound.playOnAwake = false;
		cinemaController cinema = movie.AddComponent<cinemaController>();
		cinema.lastFrame = 30;
		cinema.nextLevelNumber = 1;
		cinema.enableAudio = true;
		// The loop is inclusive, so a lastFrame of 30 gives 31 textures, named movie_0000 to
		// movie_0030 by the "0000" format.
		for (int i = 0; i <= cinema.lastFrame; i++)
			Resources.Add("movie_" + i.ToString("0000"), new Texture2D(1080, 1920) { name = "movie_" + i.ToString("0000") });
	}

	static void Run()
	{
		// Named "Pool", the name the shown csTempleRun code looks up in PoolManager.Pools for its
		// spawns and despawns.
		new GameObject("Pool").AddComponent<SpawnPool>();

		GameObject cam = Make("MainCamera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<QualatraSmoothFollow>();
		UIViewport viewport = Make("UICamera").AddComponent<UIViewport>();
		viewport.gameObject.AddComponent<Camera>();
		// Both corners are children of the main camera, 10 units in front of it. They span 4 units
		// across (x from -2 to 2) and 4 down (y from 3 to -1).
		viewport.topLeft = Make("ViewTopLeft", cam.transform, -2f, 3f, 10f).transform;
		viewport.bottomRight = Make("ViewBottomRight", cam.transform, 2f, -1f, 10f).transform;

		GameObject runnerObject = Make("Runner");
		AudioSource menuMusic = runnerObject.AddComponent<AudioSource>();
		menuMusic.clip = new AudioClip { name = "menu" };
		AudioSource runMusic = runnerObject.AddComponent<AudioSource>();
		runMusic.clip = new AudioClip { name = "run" };
		// Unlike the menu music, the run music stays silent at first: it does not play on awake
		// and starts at volume 0.
		runMusic.playOnAwake = false;
		runMusic.volume = 0f;
		csTempleRun runner = runnerObject.AddComponent<csTempleRun>();

		// The player, with the camera's Cube and character, the bonus effects and a bone the ragdoll copies
		GameObject player = Prefab("Player");
		// The Cube is raised half a unit with a 1 by 2 by 1 box, and Breakable below makes it what
		// broken tiles react to.
		GameObject cube = Make("Cube", player.transform, 0f, 0.5f, 0f);
		cube.AddComponent<Collider>().size = new Vector3(1f, 2f, 1f);
		GameObject character = Make("character", player.transform);
		// Clips makes "run" the default clip because it is the first name given; each runner
		// animation field then gets a one-clip array.
		Animation moves = Clips(character, "run", "jump", "slide", "attack", "powerattack");
		Make("Bip01", character.transform);
		runner.m_playerPrefab = player;
		runner.runAnimation = new[] { moves["run"].clip };
		runner.jumpAnimation = new[] { moves["jump"].clip };
		runner.slideAnimation = new[] { moves["slide"].clip };
		runner.attackAnimation = new[] { moves["attack"].clip };
		runner.powerAttackAnimation = new[] { moves["powerattack"].clip };
		runner.BonusMoreSpeedStart = Make("BonusMoreSpeedStart", player.transform);
		Make("SpeedTrail", runner.BonusMoreSpeedStart.transform).SetActive(false);
		runner.BonusUndestructableStart = Make("BonusUndestructableStart", player.transform);
		Make("Shield", runner.BonusUndestructableStart.transform).SetActive(false);
		runner.m_ragdollPrefab = Prefab("Ragdoll");
		// The ragdoll's child takes its name from runner.bipName, so it matches whatever that
		// field holds. LoadLevel freezes and resets every Rigidbody under a spawned ragdoll before
		// despawning it.
		Make(runner.bipName, runner.m_ragdollPrefab.transform).AddComponent<Rigidbody>();

		// getModel matches spawned objects to these templates by name and reads .name on most tile
		// fields without a null test, so each of them must be set and their names must differ.
		runner.m_ITile = Tile("ITile");
		runner.m_ITileBroken = Breakable(Tile("ITileBroken"), cube);
		runner.gapItileBrokenAnimation = Tile("ITileBrokenAnimation");
		runner.m_ITileBrokenHalf = Tile("ITileBrokenHalf");
		runner.m_ITileBrokenHalf_Left = Tile("ITileBrokenHalf_Left");
		runner.m_ITile_ObstacleJump = Tile("ITile_ObstacleJump");
		runner.m_ITile_ObstacleDuck = Tile("ITile_ObstacleDuck");
		runner.m_LTile = Tile("LTile");
		runner.m_LTile_Replace_Right = Tile("LTile_Replace_Right");
		runner.m_Bridge_ITile = Tile("Bridge_ITile");
		runner.m_Bridge_ITileBroken = Breakable(Tile("Bridge_ITileBroken"), cube);
		runner.m_Bridge_ITileBrokenHalf = Tile("Bridge_ITileBrokenHalf");
		runner.m_Bridge_ITileBrokenHalf_Left = Tile("Bridge_ITileBrokenHalf_Left");
		runner.m_Bridge_ITile_ObstacleJump = Tile("Bridge_ITile_ObstacleJump");
		runner.m_Bridge_ITile_ObstacleDuck = Tile("Bridge_ITile_ObstacleDuck");
		runner.m_Bridge_LTile = Tile("Bridge_LTile");
		runner.m_Bridge_LTile_Replace_Right = Tile("Bridge_LTile_Replace_Right");
		runner.m_Bridge2Stone_ITile = Tile("Bridge2Stone_ITile");
		runner.Tile_EndLevel = Tile("Tile_EndLevel");
		runner.wallColor = new[] { new Material { name = "WallBlue" }, new Material { name = "WallGreen" } };

		// Several templates share a material name such as "Rock"; getModel compares object names
		// only, so this does not confuse it.
		runner.m_Rock1 = Look(Prefab("Rock1"), "Rock");
		runner.m_Rock2 = Look(Prefab("Rock2"), "Rock");
		runner.m_Rock3 = Look(Prefab("Rock3"), "Rock");
		runner.m_Rock4 = Look(Prefab("Rock4"), "Rock");
		runner.m_Column = Look(Prefab("Column"), "Stone");
		runner.m_Tree = Look(Prefab("Tree"), "Leaves");
		runner.m_Ruin1 = Look(Prefab("Ruin1"), "Stone");
		runner.m_Ruin2 = Look(Prefab("Ruin2"), "Stone");
		runner.m_Arch = Look(Prefab("Arch"), "Stone");
		runner.m_GoldCoin = Coin("GoldCoin");
		runner.m_GoldCoin1 = Coin("GoldCoin1");
		runner.m_GoldCoin2 = Coin("GoldCoin2");
		runner.m_GoldCoin3 = Coin("GoldCoin3");
		runner.m_LandMine = Look(Prefab("LandMine"), "Mine");
		runner.bombMaterial = new[] { new Material { name = "MineRed" }, new Material { name = "MineBlack" } };
		runner.m_LandMineSign = Look(Prefab("LandMineSign"), "Sign");
		runner.m_Explosion = Prefab("Explosion");
		runner.m_Explosion.AddComponent<ParticleSystem>();
		runner.m_Explosion.AddComponent<AudioSource>().clip = new AudioClip { name = "explosion" };
		runner.m_Explosion.AddComponent<AutoDestruct>().OnlyDeactivate = true;
		runner.planeObject = Look(Prefab("Plane"), "Ground");
		runner.BonusMoreSpeed = Bonus("BonusMoreSpeed");
		runner.BonusSlowSpeedDown = Bonus("BonusSlowSpeedDown");
		runner.BonusUndestructable = Bonus("BonusUndestructable");
		// getModel checks this array last and walks it without a null test, so it must be assigned
		// even if it is empty.
		runner.Enemies = new[] { Enemy("Enemy1"), Enemy("Enemy2") };
		// Three empty levels make levels 1 to 3 valid for LoadLevelCell, which reads index myLevel
		// - 1 and, with no stored cells, returns at its first check.
		for (int i = 0; i < 3; i++)
			runner.LevelDefinitionLevels.Add(new csTempleRun.LevelDefinitionLevel());

		// Water and WeatherSphere are made with Make, not Prefab, so they stay in the scene. When
		// mobileSkySystemUsed is set, LoadLevel calls setTime on the sphere's MobileSkySystem
		// without a null test.
		runner.waterPlane = Look(Make("Water"), "Water");
		runner.weatherSphere = Make("WeatherSphere");
		runner.weatherSphere.AddComponent<MobileSkySystem>();

		backToHome restart = Make("RestartButton").AddComponent<backToHome>();
		restart.myButton = new Texture2D(128, 128) { name = "restart" };
		restart.RightTop = true;
		restart.marginOverall = 20;
		restart.iconSize = 120;
		Make("RunUnlimited").AddComponent<testleantween>();
		GameObject background = Look(Make("Background"), "Sky");
		background.transform.localScale = new Vector3(10f, 1f, 10f);
		background.AddComponent<resizePlane>();

		// Runs after every Prefab call in this scene, including each Breakable's Dust. Clearing
		// keeps a rebuilt Run from handing over old templates again.
		foreach (GameObject prefab in prefabs)
			Engine.Prefab(prefab);
		prefabs.Clear();
	}

	/// <summary>A tile with its three walls, scenery of two room groups on the side walls, minor deco, a torch and an ornament.</summary>
	static GameObject Tile(string name)
	{
		// The side walls stand 8 units apart at x -4 and 4, and the front wall is 5 units ahead.
		// Each prop on a side wall carries one room group, while Vase and Crate get an empty group
		// array from params.
		GameObject tile = Look(Prefab(name), "Floor");
		GameObject left = Look(Make("WallLeft", tile.transform, -4f, 0f, 0f), "Wall");
		GameObject right = Look(Make("WallRight", tile.transform, 4f, 0f, 0f), "Wall");
		Look(Make("WallFront", tile.transform, 0f, 0f, 5f), "Wall");
		Props(Make("Cupboard", left.transform), Properties.objectType.scenery, 1, Properties.ObjectGroups.kitchen);
		Props(Make("Bathtub", left.transform), Properties.objectType.scenery, 3, Properties.ObjectGroups.bath);
		Props(Make("Stove", right.transform), Properties.objectType.scenery, 1, Properties.ObjectGroups.kitchen);
		Props(Make("Sink", right.transform), Properties.objectType.scenery, 2, Properties.ObjectGroups.bath);
		Props(Make("Vase", tile.transform), Properties.objectType.jump, 1);
		Props(Make("Crate", tile.transform), Properties.objectType.fall, 1);
		GameObject torch = Make("Torch", tile.transform);
		torch.AddComponent<Light>();
		torch.AddComponent<ParticleSystem>();
		Make("Ornament", tile.transform).AddComponent<csGold>();
		return tile;
	}

	/// <summary>The broken tile reacts to the player's Cube: it crumbles, shows debris, loses its floor and crack, and raises dust.</summary>
	static GameObject Breakable(GameObject tile, GameObject playerCube)
	{
		Clips(tile, "shake", "crumble");
		// The 8 by 6 by 8 trigger box spans the 8 units between the tile's side walls.
		Collider trigger = tile.AddComponent<Collider>();
		trigger.isTrigger = true;
		trigger.size = new Vector3(8f, 6f, 8f);
		// All of the tile's reactions are keyed to the player Cube passed in, so the Cube must
		// exist before any Breakable call.
		doThingsWhenCollision effect = tile.AddComponent<doThingsWhenCollision>();
		effect.onCollisionWith = playerCube;
		effect.toPlayAnimationOn = tile;
		effect.Animations = new[] { "crumble" };
		effect.onEnableAnimations = new[] { "shake" };
		effect.OnSpawnedAnimations = new[] { "crumble" };
		effect.queueOldAnimation = true;
		effect.animationCrossFade = 0.3f;
		GameObject debris = Make("Debris", tile.transform);
		debris.SetActive(false);
		effect.setActiveThisGameObjects = new[] { debris };
		// Floor and Crack are new children made here. Dust goes through Prefab, so each breakable
		// tile adds its own Dust template to the list.
		effect.deactivateGameObjects = new[] { Make("Floor", tile.transform) };
		effect.objectsToDestroy = new[] { Make("Crack", tile.transform) };
		effect.createObjects = new[] { Prefab("Dust") };
		return tile;
	}

	static GameObject Coin(string name)
	{
		GameObject coin = Look(Prefab(name), "Gold");
		coin.AddComponent<csGold>();
		return coin;
	}

	static GameObject Bonus(string name)
	{
		GameObject bonus = Look(Prefab(name), name);
		Make("Sparkle", bonus.transform).AddComponent<ParticleSystem>();
		return bonus;
	}

	static GameObject Enemy(string name)
	{
		GameObject enemy = Prefab(name);
		Clips(enemy, "walk", "idle", "death");
		// The body's material is named after the enemy, and the two skin textures add Skin1 and
		// Skin2 to that name.
		Make("Body", enemy.transform).AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material { name = name };
		TextureAnimationChange change = enemy.AddComponent<TextureAnimationChange>();
		change.Textures = new Texture[] { new Texture2D(256, 256) { name = name + "Skin1" }, new Texture2D(256, 256) { name = name + "Skin2" } };
		change.Animations = new[] { "walk", "idle" };
		return enemy;
	}

	/// <summary>
	/// The parent is set before localPosition, so x, y and z are offsets from the parent; with no
	/// parent they are world coordinates.
	/// </summary>
	static GameObject Make(string name, Transform parent = null, float x = 0f, float y = 0f, float z = 0f)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static GameObject Prefab(string name)
	{
		// Made like any scene object and only recorded, so that Run's last loop can pass it to
		// Engine.Prefab.
		GameObject go = Make(name);
		prefabs.Add(go);
		return go;
	}

	static GameObject Look(GameObject go, string material)
	{
		go.AddComponent<Renderer>().sharedMaterial = new Material { name = material };
		return go;
	}

	/// <summary>
	/// At least one clip name is needed, because names[0] becomes the default clip.
	/// </summary>
	static Animation Clips(GameObject go, params string[] names)
	{
		Animation anim = go.AddComponent<Animation>();
		foreach (string clip in names)
			anim.AddClip(new AnimationClip { name = clip }, clip);
		anim.clip = anim[names[0]].clip;
		return anim;
	}

	static void Props(GameObject go, Properties.objectType type, int slicesUsed, params Properties.ObjectGroups[] groups)
	{
		Properties props = go.AddComponent<Properties>();
		props.Type = type;
		props.slicesUsed = slicesUsed;
		props.ObjectGroup = groups;
	}
}
