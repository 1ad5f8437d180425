// The host example: it does what the Unity engine does for the game and no more. It builds each scene's root objects
// from a table (engine scenes are not part of the scripts), runs the frame loop at a fixed step, shows the screen as
// text and hands taps and typed text to the UI.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public class GameHost
{
	/// <summary>The root objects of each scene the game loads, by the scripts they hold.</summary>
	public static readonly Dictionary<string, string[][]> Scenes = new Dictionary<string, string[][]>
	{
		["Title"] = new[] { new[] { "RexStayProc", "RexDataHolder" }, new[] { "GameTitle" } },
		["Default"] = new[] { new[] { "RexStayProc", "RexDataHolder" }, new[] { "GameTitle" } },
		["DataDownload"] = new[] { new[] { "DataDownload" } },
		["Prologue"] = new[] { new[] { "RexStory_Prologue" } },
		["City_RS"] = new[] { new[] { "CityMain" } },
		["BattleBase"] = new[] { new[] { "SwipeBattle" } },
	};

	/// <summary>The scripts every scene's camera holds.</summary>
	static readonly string[] CameraScripts = { "Camera", "UICamera", "Fade" };

	public readonly List<string> missingScripts = new List<string>();
	string lastScreen = "";

	/// <summary>Points the game's folders at <paramref name="dataFolder"/> and loads the first scene.</summary>
	public GameHost(string dataFolder)
	{
		EngineLoop.Reset();
		string root = Path.GetFullPath(dataFolder);
		Application.persistentDataPath = Path.Combine(root, "persistent");
		Application.temporaryCachePath = Path.Combine(root, "cache");
		Application.streamingAssetsPath = Path.Combine(root, "streaming");
		Application.dataPath = Path.Combine(root, "data");
		foreach (string dir in new[] { Application.persistentDataPath, Application.temporaryCachePath, Application.streamingAssetsPath, Application.dataPath })
			Directory.CreateDirectory(dir);
		PlayerPrefs.Reload();
		Application.sceneBuilder = Build;
		Application.LoadLevel("Title");
	}

	void Build(string scene)
	{
		if (!Scenes.TryGetValue(scene, out string[][] roots)) { Debug.LogError("No scene " + scene); return; }
		CreateRoot("Main Camera", CameraScripts);
		foreach (string[] scripts in roots) CreateRoot(scripts[0], scripts);
	}

	void CreateRoot(string name, string[] scripts)
	{
		GameObject go = new GameObject(name);
		foreach (string script in scripts)
		{
			Type type = FindScript(script);
			if (type == null) { missingScripts.Add(script); Debug.LogWarning("The referenced script (" + script + ") on " + name + " is missing!"); continue; }
			if (go.GetComponent(type) == null) EngineLoop.AddSceneComponent(go, type);
		}
	}

	static Type FindScript(string name) =>
		typeof(SoundPlayer).Assembly.GetType(name) ?? typeof(Camera).Assembly.GetType(name) ?? typeof(Camera).Assembly.GetType("UnityEngine." + name);

	/// <summary>Runs the frame loop for the given seconds of game time.</summary>
	public void Wait(float seconds) => EngineLoop.Run(seconds);

	/// <summary>A touch on the active button of that name: NGUI sends it OnPress and OnClick. False if there is none.</summary>
	public bool Tap(string name)
	{
		GameObject go = Tappable().FirstOrDefault(g => g.name == name);
		if (go == null) return false;
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		EngineLoop.Frame();
		return true;
	}

	/// <summary>Types text into the active input field and submits it. False if there is none.</summary>
	public bool Type(string text)
	{
		UIInput input = ActiveObjects().Select(g => g.GetComponent<UIInput>()).FirstOrDefault(i => i != null && i.enabled);
		if (input == null) return false;
		input.value = text;
		input.Submit();
		EngineLoop.Frame();
		return true;
	}

	static IEnumerable<GameObject> ActiveObjects() =>
		UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject);

	static IEnumerable<GameObject> Tappable() => ActiveObjects().Where(g =>
		(g.GetComponent<UIButton>() is UIButton b && b.isEnabled) || g.GetComponent<UIEventListener>()?.onClick != null
		|| g.GetComponent<UIEventTrigger>()?.onClick.Count > 0);

	/// <summary>The screen as text: under each active root, the active labels' texts and the active buttons' names.</summary>
	public string Screen()
	{
		StringBuilder sb = new StringBuilder();
		HashSet<GameObject> tappable = new HashSet<GameObject>(Tappable());
		foreach (GameObject root in ActiveObjects().Where(g => g.transform.parent == null))
		{
			List<string> lines = new List<string>();
			foreach (Transform t in root.GetComponentsInChildren<Transform>())
			{
				UILabel label = t.GetComponent<UILabel>();
				if (label != null && label.enabled && label.text.Length > 0) lines.Add("  " + label.text.Replace("\n", "\n  "));
				if (tappable.Contains(t.gameObject)) lines.Add("  [" + t.name + "]");
			}
			if (lines.Count > 0) sb.AppendLine(root.name).Append(string.Join(Environment.NewLine, lines)).AppendLine();
		}
		return sb.ToString();
	}

	/// <summary>The screen, when it changed since the last call; else null.</summary>
	public string ScreenIfChanged()
	{
		string screen = Screen();
		if (screen == lastScreen) return null;
		lastScreen = screen;
		return screen;
	}
}
