using System.Reflection;
using UnityEngine;
using Xunit;

// The stand-in engine is one static world: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Loads the example's scenes as the program does and reaches into the scripts' private state.</summary>
static class Game
{
	public static void Load(int scene, int seed = 1)
	{
		Random.InitState(seed);
		Screen.width = 1080;
		Screen.height = 1920;
		Input.touches = new Touch[0];
		Input.acceleration = Vector3.zero;
		Scenes.Register();
		Engine.LoadScene(scene);
		Engine.errors.Clear();
	}

	/// <summary>Scene 1 with a run started from the start menu's button.</summary>
	public static csTempleRun StartRun(int seed = 1)
	{
		Load(1, seed);
		Program.Execute("frames 1");
		Assert.StartsWith("pressed 'Start'", Program.Execute("click Start"));
		return Runner;
	}

	public static csTempleRun Runner { get { return GameObject.Find("Runner").GetComponent<csTempleRun>(); } }

	public static T Get<T>(object target, string field) { return (T)Field(target, field).GetValue(target); }
	public static void Set(object target, string field, object value) { Field(target, field).SetValue(target, value); }
	public static object Call(object target, string method, params object[] args)
	{
		return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
	}
	static FieldInfo Field(object target, string name)
	{
		return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
	}
}
