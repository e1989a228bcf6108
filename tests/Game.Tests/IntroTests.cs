/*
 * Drives the intro scene through Program's text commands and checks the cinemaController it holds.
 * The tests cover frame timing against its sound, unloading of passed frames, the skip buttons,
 * messages to a receiver, frame naming, play modes and which scene follows. Each test starts with
 * Game.Load(0), which resets the seed, screen and input. Static state such as cinemaMoviePlayed
 * outlives a test, so the test that sets it puts it back.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Nothing here calls cinemaControllerFinished directly; the receiver test shows it is reached by
/// its name alone, so renaming it stops the count.
/// </summary>
public class SkipReceiver : MonoBehaviour
{
	public int calls;
	void cinemaControllerFinished() { calls++; }
}

public class IntroTests
{
	/// <summary>
	/// Looked up on every use rather than cached, because leaving the scene destroys the old
	/// object.
	/// </summary>
	static cinemaController Movie { get { return GameObject.Find("Movie").GetComponent<cinemaController>(); } }
	static Texture Shown { get { return Movie.GetComponent<Renderer>().material.mainTexture; } }

	[Fact]
	public void IntroPlaysFramesAtFpsThenLoadsRun()
	{
		Game.Load(0);
		AudioSource sound = Movie.GetComponent<AudioSource>();
		Program.Execute("frames 2");
		Texture first = Shown;
		Assert.Equal("movie_0000", first.name);
		Assert.True(sound.isPlaying);
		// After two frames the first image is up and the sound has run exactly one frame at 30 per
		// second.
		Assert.Equal(1f / 30f, sound.time, 5);
		Program.Execute("frames 1");
		Texture second = Shown;
		Assert.Equal("movie_0001", second.name);
		Program.Execute("frames 2");
		Assert.Equal("movie_0002", Shown.name);
		// Only the previous and the current image stay loaded: movie_0000 is freed once movie_0002
		// is shown.
		Assert.False(Resources.IsLoaded(first));
		Assert.True(Resources.IsLoaded(second) && Resources.IsLoaded(Shown));
		Assert.StartsWith("scene 0", Program.Execute("frames 56"));
		Assert.Equal("movie_0030", Shown.name);
		Assert.StartsWith("scene 1 'Run'", Program.Execute("frames 1"));
	}

	[Theory]
	[InlineData("click 1000 1700", "pressed ''")]
	[InlineData("click 10 10", "pressed 'SkipButton'")]
	public void SkipButtonGrowsToCornerAndLeaves(string click, string pressed)
	{
		Game.Load(0);
		Program.Execute("set Movie Playmode Loop");
		Program.Execute("frames 196");
		// The growing button is the one with an empty label; a width of 400 and a right edge of
		// 1080 put it against the right side of the 1080-wide screen, from x 680.
		Rect skip = Engine.buttons.Find(b => b.Key == string.Empty).Value;
		Assert.Equal(400f, skip.width, 2);
		Assert.Equal(1080f, skip.x + skip.width, 2);
		string said = Program.Execute(click);
		Assert.StartsWith(pressed, said);
		Assert.Contains("scene 1 'Run'", said);
	}

	[Fact]
	public void SkipWithoutLevelChangeMessagesReceiver()
	{
		Game.Load(0);
		SkipReceiver receiver = new GameObject("Receiver").AddComponent<SkipReceiver>();
		Movie.levelChange = false;
		Movie.sendMessageToGameobject = receiver.gameObject;
		// With levelChange off, finishing sends the receiver a message and the scene stays;
		// lastFrame 1 lets it finish within 10 frames.
		Movie.lastFrame = 1;
		Program.Execute("frames 10");
		Assert.Equal(1, receiver.calls);
		Assert.Contains("scene 0", Program.Execute("click 10 10"));
		Assert.Equal(2, receiver.calls);
		Assert.True(cinemaController.cinemaMoviePlayed);
		// Skipping also counts as finishing; the static flag is cleared so later tests start
		// unplayed.
		cinemaController.cinemaMoviePlayed = false;
	}

	[Theory]
	[InlineData(cinemaController.digitsLocation.Postfix, "0000", "movie_0007")]
	[InlineData(cinemaController.digitsLocation.Prefix, "00", "07movie_")]
	public void FrameNamesFollowDigits(cinemaController.digitsLocation location, string digits, string name)
	{
		Game.Load(0);
		Resources.Add(name, new Texture2D(8, 8) { name = name });
		Movie.DigitsLocation = location;
		Movie.digitsFormat = digits;
		Movie.firstFrame = 7;
		Program.Execute("frames 1");
		Assert.Equal(name, Shown.name);
	}

	[Theory]
	[InlineData(cinemaController.playMode.Loop, 2, "0120120")]
	[InlineData(cinemaController.playMode.PingPong, 2, "012101")]
	[InlineData(cinemaController.playMode.Random, 1, "0")]
	public void PlayModesOrderFrames(cinemaController.playMode mode, int last, string frames)
	{
		Game.Load(0);
		Movie.Playmode = mode;
		Movie.lastFrame = last;
		string shown = string.Empty;
		for (int i = 0; i < 12; i++)
		{
			Program.Execute("frames 1");
			// Substring(9) keeps the last digit of movie_000N, and a digit is added only when it
			// differs from the last one, so held frames count once: Loop over 0 to 2 gives
			// 0120120.
			if (!shown.EndsWith(Shown.name.Substring(9)))
				shown += Shown.name.Substring(9);
		}
		Assert.Equal(frames, shown);
	}

	[Theory]
	[InlineData("Intro", true, "scene 0")]
	[InlineData("Intro", false, "scene 0")]
	[InlineData("", false, "scene 1")]
	public void LeavingPrefersSceneName(string name, bool async, string scene)
	{
		Game.Load(0);
		cinemaController before = Movie;
		before.nextLevelName = name;
		before.loadAsynchron = async;
		Program.Execute("frames 1");
		Assert.Contains(scene, Program.Execute("click SkipButton"));
		// The test object compares equal to null once it is destroyed, which shows the intro scene
		// really was left.
		Assert.True(before == null);
	}

	[Fact]
	public void ProgramPlaysIntroIntoStartMenu()
	{
		Game.Load(0);
		TextReader input = System.Console.In;
		TextWriter output = System.Console.Out;
		StringWriter log = new StringWriter();
		// Main reads commands until quit, so the console is swapped for strings and restored in
		// finally even if Main throws.
		System.Console.SetIn(new StringReader("frames 70\nbuttons\nquit\n"));
		System.Console.SetOut(log);
		try
		{
			Program.Main(new string[0]);
		}
		finally
		{
			System.Console.SetIn(input);
			System.Console.SetOut(output);
		}
		Assert.Contains("scene 1 'Run'", log.ToString());
		Assert.Contains("'Start'", log.ToString());
	}
}
