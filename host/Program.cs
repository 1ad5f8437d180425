// The host example's console: `tap NAME`, `hold NAME SECONDS`, `drag NAME PIXELS`, `touch X Y [FRAMES]`, `type TEXT`, `wait SECONDS`, `pause`, `resume`, `quit`; the screen is printed whenever it changes.
using System;
using System.Linq;
using System.Globalization;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		// Sends engine log output to standard error, so standard output carries only command
		// replies and screens.
		Debug.log = Console.Error;
		GameHost host = new GameHost(args.Length > 0 ? args[0] : "player-data");
		// Lets the host run for one second before the first screen is printed.
		host.Wait(1f);
		Show(host);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// Splits at the first space only, so the argument keeps its spaces: "type hello world"
			// gives the argument "hello world".
			string[] parts = line.Trim().Split(new[] { ' ' }, 2);
			string arg = parts.Length > 1 ? parts[1] : "";
			switch (parts[0])
			{
				case "tap": if (!host.Tap(arg)) Console.WriteLine(host.InputEnabled ? "no button " + arg : "the screen takes no touch now"); break;
				// A third number is cast to int, so "touch 10 20 5.7" passes 5; without it 2 is
				// used.
				case "touch": { float[] n = arg.Split(' ').Select(a => float.Parse(a, CultureInfo.InvariantCulture)).ToArray(); host.Touch(n[0], n[1], n.Length > 2 ? (int)n[2] : 2); break; }
				case "type": if (!host.Type(arg)) Console.WriteLine("no input field"); break;
				// Splitting at the last space lets names contain spaces: "hold Big Gate 1.5" holds
				// "Big Gate" for 1.5 seconds.
				case "hold": { int at = arg.LastIndexOf(' '); if (!host.Hold(arg.Substring(0, at), float.Parse(arg.Substring(at + 1), CultureInfo.InvariantCulture))) Console.WriteLine(host.InputEnabled ? "no button " + arg.Substring(0, at) : "the screen takes no touch now"); break; }
				case "drag": { int at = arg.LastIndexOf(' '); if (!host.Drag(arg.Substring(0, at), float.Parse(arg.Substring(at + 1), CultureInfo.InvariantCulture))) Console.WriteLine("no object " + arg.Substring(0, at)); break; }
				case "wait": host.Wait(float.Parse(arg, CultureInfo.InvariantCulture)); break;
				case "pause": case "resume": EngineLoop.ApplicationPause(parts[0] == "pause"); break;
				case "quit": return;
				case "": break;
				default: Console.WriteLine("commands: tap NAME, hold NAME SECONDS, drag NAME PIXELS, touch X Y [FRAMES], type TEXT, wait SECONDS, pause, resume, quit"); break;
			}
			// Runs after every command, even empty or unknown ones.
			Show(host);
		}
	}

	static void Show(GameHost host)
	{
		// A null result means the screen has not changed, so nothing is printed.
		string screen = host.ScreenIfChanged();
		if (screen != null) Console.WriteLine("---- screen ----" + Environment.NewLine + screen);
	}
}
