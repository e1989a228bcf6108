/*
 * Runs the game from a console: an optional "--seed N" fixes UnityEngine.Random, scene 0 is
 * loaded, and then each input line goes to Execute until input ends or "quit" is read. Execute
 * picks a command by its first word and its exact word count. It feeds touches, tilt or clicks
 * into Input and Engine, steps frames, and answers with Status. Bad commands surface as parse,
 * argument or cast exceptions, which Main prints with the command list before it reads the next
 * line.
 */
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Does the Unity player's part: registers the scenes, loads scene 0 and runs frames while it takes typed
/// commands, one a line, answering each with what it changed.
/// </summary>
public static class Program
{
	const string Commands = "commands: frames N | swipe left|right|up|down | tilt X | click TEXT | click X Y | send OBJECT METHOD | set OBJECT FIELD VALUE | show OBJECT | buttons | quit";

	public static void Main(string[] args)
	{
		int seed = Array.IndexOf(args, "--seed");
		if (seed >= 0)
			UnityEngine.Random.InitState(int.Parse(args[seed + 1]));
		Scenes.Register();
		Engine.LoadScene(0);
		Console.WriteLine("loaded " + Status() + "\n" + Commands);
		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			// Only FormatException, ArgumentException and its subclasses, and InvalidCastException
			// become messages; any other exception ends the program.
			try
			{
				Console.WriteLine(Execute(line));
			}
			catch (Exception e) when (e is FormatException || e is ArgumentException || e is InvalidCastException)
			{
				Console.WriteLine(e.Message + "\n" + Commands);
			}
		}
	}

	/// <summary>Runs one command line and tells what it changed.</summary>
	public static string Execute(string line)
	{
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string command = w.Length > 0 ? w[0] : string.Empty;
		// Joins the words after the command with single spaces. For an empty line both Min and Max
		// give 0, so rest is empty and no index goes out of range.
		string rest = string.Join(" ", w, Math.Min(1, w.Length), Math.Max(0, w.Length - 1));
		// Each branch needs an exact word count, so "frames" without N or "send" with extra words
		// falls through to the command list.
		if (command == "frames" && w.Length == 2)
		{
			Engine.Frames(int.Parse(w[1]));
			return Status();
		}
		if (command == "swipe" && w.Length == 2)
			return Swipe(w[1]);
		if (command == "tilt" && w.Length == 2)
		{
			// Invariant culture makes "0.5" parse the same in every locale; only x is set, and y
			// and z go back to zero.
			Input.acceleration = new Vector3(float.Parse(w[1], CultureInfo.InvariantCulture), 0f, 0f);
			return "tilt " + Input.acceleration.x;
		}
		if (command == "click" && w.Length > 1)
			return Click(w, rest);
		if (command == "send" && w.Length == 3)
		{
			Find(w[1]).SendMessage(w[2]);
			Engine.Frame();
			return "sent " + w[2] + " to " + w[1] + "; " + Status();
		}
		if (command == "set" && w.Length == 4)
			return Set(Find(w[1]), w[2], w[3]);
		// Uses rest so object names with spaces work, as in "show Main Camera".
		if (command == "show" && w.Length > 1)
			return Show(Find(rest));
		if (command == "buttons" && w.Length == 1)
		{
			string list = string.Empty;
			foreach (var button in Engine.buttons)
				list += "'" + button.Key + "' " + button.Value + "\n";
			return list == string.Empty ? "no buttons" : list.TrimEnd();
		}
		return Commands;
	}

	static string Status()
	{
		return "scene " + Application.loadedLevel + " '" + Application.loadedLevelName + "', frame " + Time.frameCount + ", time " + Time.time.ToString("F2", CultureInfo.InvariantCulture) + (Engine.errors.Count > 0 ? ", script errors " + Engine.errors.Count : string.Empty);
	}

	static GameObject Find(string name)
	{
		GameObject go = GameObject.Find(name);
		if (go == null)
			throw new ArgumentException("no active object '" + name + "'");
		return go;
	}

	/// <summary>A touch swipe over five frames from the middle of the screen.</summary>
	static string Swipe(string direction)
	{
		// After the first touch there are four moves of 60 pixels sideways or 100 upright, so a
		// left swipe covers 240 pixels and an up swipe 400. Any other word throws before a touch
		// is made.
		Vector2 step = direction == "left" ? new Vector2(-60f, 0f) : direction == "right" ? new Vector2(60f, 0f)
			: direction == "up" ? new Vector2(0f, 100f) : direction == "down" ? new Vector2(0f, -100f) : throw new ArgumentException("no direction '" + direction + "'");
		Vector2 start = new Vector2(Screen.width / 2f, Screen.height / 2f);
		for (int i = 0; i <= 4; i++)
		{
			// Frame 0 is Began, frames 1 to 3 are Moved and frame 4 is Ended; on a 1080 by 1920
			// screen a left swipe runs from (540, 960) to (300, 960).
			Input.touches = new[] { new Touch { position = start + step * i, phase = i == 0 ? TouchPhase.Began : i == 4 ? TouchPhase.Ended : TouchPhase.Moved } };
			Engine.Frame();
		}
		Input.touches = new Touch[0];
		return "swiped " + direction + "; " + Status();
	}

	static string Click(string[] w, string text)
	{
		float x, y;
		Vector2? point = null;
		// Exactly two numbers mean coordinates, and they win over a button whose text is "10 20";
		// otherwise the whole rest is taken as button text.
		if (w.Length == 3 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
			point = new Vector2(x, y);
		foreach (var button in Engine.buttons)
			if (point == null && button.Key == text)
				point = button.Value.center;
		if (point == null)
			return "no button '" + text + "' in the last frame";
		// Cleared first, so a name read after the frame can only come from this click.
		Engine.pressed = null;
		Engine.Click(point.Value);
		Engine.Frame();
		return (Engine.pressed != null ? "pressed '" + Engine.pressed + "'" : "nothing pressed") + " at " + point.Value + "; " + Status();
	}

	/// <summary>Sets a public field of the object's first script that has it, as the inspector does.</summary>
	static string Set(GameObject go, string field, string value)
	{
		// Components are tried in GetComponents order, and the first one with a public instance
		// field of that name, declared or inherited, is changed.
		foreach (Component c in go.GetComponents<Component>())
		{
			FieldInfo f = c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public);
			if (f == null)
				continue;
			// Enums take a member name or number; other types go through Convert, so "1.5" suits a
			// float field. A value in the wrong form throws into Main's catch.
			object v = f.FieldType.IsEnum ? Enum.Parse(f.FieldType, value) : Convert.ChangeType(value, f.FieldType, CultureInfo.InvariantCulture);
			f.SetValue(c, v);
			return c.GetType().Name + "." + field + " = " + v;
		}
		return "no field '" + field + "' on " + go.name;
	}

	static string Show(GameObject go)
	{
		Transform t = go.transform;
		string s = go.name + (go.activeSelf ? " active" : " inactive") + ", position " + t.position + ", rotation " + t.eulerAngles + ", scale " + t.localScale;
		Animation anim = go.GetComponentInChildren<Animation>();
		if (anim)
			foreach (AnimationState state in anim)
				if (anim.IsPlaying(state.name))
					s += "\n  playing " + state.name;
		Renderer r = go.GetComponent<Renderer>();
		if (r && r.sharedMaterial != null)
			s += "\n  material " + r.sharedMaterial.name + ", texture " + r.sharedMaterial.mainTexture + ", colour " + r.sharedMaterial.color;
		Camera cam = go.GetComponent<Camera>();
		if (cam)
			s += "\n  camera rect " + cam.rect + ", orthographic size " + cam.orthographicSize;
		// Lists public and private fields declared on each script's own type, but not inherited
		// ones, and only primitives, enums and strings.
		foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
			foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType == typeof(string))
					s += "\n  " + script.GetType().Name + "." + f.Name + " = " + f.GetValue(script);
		return s;
	}
}
