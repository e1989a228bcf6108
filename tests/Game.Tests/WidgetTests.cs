/*
 * Exercises game scenes through a test harness: Game.Load or Game.StartRun sets up a scene,
 * Program.Execute runs text commands that advance frames, click or set values, and Engine.buttons
 * holds each button's on-screen rectangle by label. Each test changes inputs such as screen size,
 * then runs frames before asserting, since layout and animation only update as frames pass.
 */
using UnityEngine;
using Xunit;

public class WidgetTests
{
	/// <summary>
	/// Returns the rectangle of the first button whose label matches; the restart button has an
	/// empty label.
	/// </summary>
	static Rect Button(string text) { return Engine.buttons.Find(b => b.Key == text).Value; }

	[Fact]
	public void RestartButtonAtRightTopReloadsScene()
	{
		Game.Load(1);
		csTempleRun before = Game.Runner;
		Program.Execute("frames 1");
		// The rectangle spans x 940 to 1060 and y 20 to 140, so the click at (1000, 80) lands
		// inside it.
		Assert.Equal(new Rect(940, 20, 120, 120), Button(string.Empty));
		Assert.Contains("pressed ''", Program.Execute("click 1000 80"));
		// Unity's overloaded == reports a destroyed object as null, so this shows the reload
		// destroyed the old runner.
		Assert.True(before == null);
		Assert.NotNull(Game.Runner);
	}

	/// <summary>
	/// For "RightTop" at 1920x1080 the width is 120 * 1080 / 1920 = 67.5 and x is 1920 - 67.5 - 20
	/// = 1832.5; for "Middle" the 2:1 texture gives 300x150, centred at (1080 - 300) / 2 = 390 and
	/// (1920 - 150) / 2 = 885.
	/// </summary>
	[Theory]
	[InlineData("RightTop", 1920, 1080, 128, 128, 120, 1832.5f, 20, 67.5f, 67.5f)]
	[InlineData("Middle", 1080, 1920, 200, 100, 300, 390, 885, 300, 150)]
	[InlineData("LeftTop RightBottom", 1080, 1920, 128, 128, 120, 940, 1740, 120, 120)]
	[InlineData("MiddleBottom", 1080, 1920, 128, 128, 120, 480, 1766.25f, 120, 120)]
	[InlineData("", 1080, 1920, 128, 128, 120, 0, 0, 120, 120)]
	public void RestartButtonPlacedByAnchor(string anchors, int width, int height, int textureWidth, int textureHeight, float size, float x, float y, float w, float h)
	{
		Game.Load(1);
		Screen.width = width;
		Screen.height = height;
		backToHome restart = GameObject.Find("RestartButton").GetComponent<backToHome>();
		// Cleared first so that only the anchors listed in the case are set, each by reflection on
		// its public field.
		restart.RightTop = false;
		foreach (string anchor in anchors.Split(' ', System.StringSplitOptions.RemoveEmptyEntries))
			typeof(backToHome).GetField(anchor).SetValue(restart, true);
		restart.myButton = new Texture2D(textureWidth, textureHeight);
		restart.iconSize = size;
		restart.marginLeft = 10;
		restart.marginBottom = 40;
		Program.Execute("frames 1");
		Assert.Equal(new Rect(x, y, w, h), Button(string.Empty));
	}

	[Fact]
	public void RunUnlimitedBouncesToSizeAndOnClick()
	{
		Game.Load(1);
		Program.Execute("frames 71");
		float top = Button("RUN UNLIMITED").width;
		Program.Execute("frames 35");
		// After the peak at frame 71 the width must have shrunk by at least 20 within 35 frames.
		Assert.InRange(Button("RUN UNLIMITED").width, 0f, top - 20f);
		Program.Execute("frames 100");
		Assert.Equal(new Rect(480, 930, 120, 60), Button("RUN UNLIMITED"));
		Assert.StartsWith("pressed 'RUN UNLIMITED'", Program.Execute("click RUN UNLIMITED"));
		Program.Execute("frames 16");
		// A click scales the settled 120x60 button by 1.2 to 144x72.
		Assert.Equal(new Rect(480, 930, 144, 72), Button("RUN UNLIMITED"));
	}

	[Fact]
	public void PlayerCubeCrumblesBrokenTile()
	{
		csTempleRun runner = Game.StartRun();
		Transform cube = Game.Get<GameObject>(runner, "m_player").transform.Find("Cube");
		Transform tile = PoolManager.Pools["Pool"].Spawn(runner.m_ITileBroken.transform, cube.position, Quaternion.identity);
		Animation anim = tile.GetComponent<Animation>();
		float speed = csTempleRun.m_playerRunSpeed * 2f;
		Assert.Equal(speed, anim["shake"].speed);
		Assert.Equal(speed, anim["crumble"].speed);
		Program.Execute("frames 1");
		// Read again after the frame because the run speed is a static that may change while
		// running.
		speed = csTempleRun.m_playerRunSpeed * 2f;
		Assert.True(tile.Find("Debris").gameObject.activeSelf);
		Assert.False(tile.Find("Floor").gameObject.activeSelf);
		Assert.Null(tile.Find("Crack"));
		Assert.True(anim.IsPlaying("crumble"));
		Assert.Equal(speed, anim["crumble"].speed);
		bool dust = false;
		foreach (Transform t in PoolManager.Pools["Pool"].transform)
			dust |= t.name == "Dust(Clone)" && t.position == tile.position;
		Assert.True(dust);
		Program.Execute("frames 40");
		Assert.True(anim.IsPlaying("shake"));
	}

	[Fact]
	public void ViewportFromCornersSeenByMainCamera()
	{
		Game.Load(1);
		Screen.width = Screen.height = 1000;
		UIViewport viewport = GameObject.Find("UICamera").GetComponent<UIViewport>();
		// At distance 10, t maps to the screen edge, so on the square screen the corner x -0.8t
		// gives rect x (1 - 0.8) / 2 = 0.1, and the height of 0.6t gives 0.3.
		float t = 10f * Mathf.Tan(30f * Mathf.Deg2Rad);
		viewport.topLeft.localPosition = new Vector3(-0.8f * t, 0f, 10f);
		viewport.bottomRight.localPosition = new Vector3(-0.4f * t, -0.6f * t, 10f);
		viewport.fullSize = 2f;
		Program.Execute("frames 3");
		Camera cam = viewport.GetComponent<Camera>();
		Assert.Equal(new Vector3(0.1f, 0.2f, 0.2f), new Vector3(cam.rect.x, cam.rect.y, cam.rect.width));
		// The orthographic size is fullSize times the rect height: 2 * 0.3 = 0.6.
		Assert.Equal(new Vector3(0.3f, 0.6f, 0f), new Vector3(cam.rect.height, cam.orthographicSize, 0f));
	}

	[Theory]
	[InlineData(1080, 1920, true, 9.375f)]
	[InlineData(1920, 1080, true, 10f)]
	[InlineData(1920, 1080, false, 29.62963f)]
	public void PlaneFitsScreenRatio(int width, int height, bool bestFit, float scale)
	{
		Game.Load(1);
		Screen.width = width;
		Screen.height = height;
		Program.Execute("set Background bestFit " + bestFit);
		Program.Execute("frames 1");
		Assert.Equal(new Vector3(scale, 1f, scale), GameObject.Find("Background").transform.localScale);
	}

	[Fact]
	public void ExplosionHidesAfterDelayEachSpawn()
	{
		Game.Load(1);
		Transform explosion = Game.Runner.m_Explosion.transform;
		SpawnPool pool = PoolManager.Pools["Pool"];
		GameObject boom = pool.Spawn(explosion, Vector3.zero, Quaternion.identity).gameObject;
		for (int i = 0; i < 2; i++)
		{
			// The explosion stays visible for 28 frames and is hidden within the next 4, on each
			// reuse.
			Program.Execute("frames 28");
			Assert.True(boom.activeSelf);
			Program.Execute("frames 4");
			Assert.False(boom.activeSelf);
			// Spawning again returns the same pooled object.
			Assert.Same(boom, pool.Spawn(explosion, Vector3.zero, Quaternion.identity).gameObject);
		}
		// Without deactivate-only mode the object is destroyed instead of hidden.
		boom.GetComponent<AutoDestruct>().OnlyDeactivate = false;
		Program.Execute("frames 32");
		Assert.True(boom == null);
	}
}
