using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh start of the player: no objects, time at zero, PlayerPrefs in a new folder.</summary>
static class Device
{
	public static string NewStart()
	{
		// Every test resets this one static engine, which is why the assembly runs its tests one
		// at a time rather than in parallel.
		EngineLoop.Reset();
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName());
		Directory.CreateDirectory(dir);
		// Both paths point at the same new folder, so saved data and cache start empty together.
		Application.persistentDataPath = Application.temporaryCachePath = dir;
		// Reloaded after the path changes, so PlayerPrefs reads the new, empty folder.
		PlayerPrefs.Reload();
		return dir;
	}

	/// <summary>The same device started again: objects gone, saved data kept.</summary>
	public static void Restart()
	{
		EngineLoop.Reset();
		PlayerPrefs.Reload();
	}

	/// <summary>A touch on a UI object: NGUI sends OnPress and OnClick to it.</summary>
	public static void Tap(GameObject go)
	{
		// Press down, release, then click, in the order a touch brings them; objects without a
		// handler are skipped.
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}
}
