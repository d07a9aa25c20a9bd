using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The start: does Unity's part for the game. It registers the scenes, loads scene 0 and runs
/// frames only while a typed command asks, feeding touches and clicks from the commands.
/// </summary>
public static class Program
{
	const string Usage = "commands: wait S | tap X Y | drag X1 Y1 X2 Y2 S | click X Y | screen | quit";

	public static void Main(string[] args)
	{
		StandIn.Reset();
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--os") StandIn.SetDevice(RuntimePlatform.Android, args[i + 1]);
			else if (args[i] == "--prefs") StandIn.SetPrefsFile(args[i + 1]);
			else if (args[i] == "--screen")
			{
				string[] size = args[i + 1].Split('x');
				StandIn.SetScreen(int.Parse(size[0]), int.Parse(size[1]));
			}
		}
		Scenes.Register();
		StandIn.LoadFirstScene();
		StandIn.Frame();

		string line;
		while (!StandIn.QuitRequested && (line = Console.ReadLine()) != null)
		{
			string[] word = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (word.Length == 0) continue;
			try
			{
				switch (word[0])
				{
					case "wait": StandIn.Run(Number(word[1])); break;
					case "tap": StandIn.Tap(Number(word[1]), Number(word[2])); Frames(2); break;
					case "drag":
						StandIn.Drag(Number(word[1]), Number(word[2]), Number(word[3]), Number(word[4]), Number(word[5]));
						Frames(Math.Max(2, (int)Math.Round(Number(word[5]) / StandIn.FrameTime)) + 1);
						break;
					case "click": StandIn.Click(Number(word[1]), Number(word[2])); Frames(1); break;
					case "screen": Console.Write(StandIn.Listing()); break;
					case "quit": return;
					default: Console.WriteLine(Usage); break;
				}
				// a level loaded by the command gets its loading frame before the next command
				if (StandIn.LevelJustLoaded) Frames(1);
			}
			catch (IndexOutOfRangeException) { Console.WriteLine(Usage); }
			catch (FormatException) { Console.WriteLine(Usage); }
		}
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static void Frames(int count) { for (int i = 0; i < count && !StandIn.QuitRequested; i++) StandIn.Frame(); }
}
