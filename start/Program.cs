using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// Does the host's part, as Unity would: builds the scenes, loads the splash scene and runs frames,
	/// taking one player action per line of standard input. End of input quits the game.
	/// </summary>
	public static class Program
	{
		const int FramesAfterAction = 10;

		public static int Main(string[] args)
		{
			string game = args.Length > 0 ? args[0] : "ChaseScene";
			Scenes.Start(game);
			string line;
			while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
				{
					continue;
				}
				Console.WriteLine("> " + line);
				if (!Run(line))
				{
					Console.WriteLine("unknown command: " + line);
				}
			}
			if (!EngineHost.QuitRequested)
			{
				Application.Quit();
			}
			return 0;
		}

		/// <summary>One player action, then a few frames so the game answers it.</summary>
		public static bool Run(string line)
		{
			string[] parts = line.Split(new[] { ' ' }, 2);
			string arg = parts.Length > 1 ? parts[1].Trim() : "";
			switch (parts[0])
			{
				case "tap":
					Scenes.Tap();
					break;
				case "click":
					if (!Scenes.Click(arg))
					{
						Console.WriteLine("no active object named " + arg);
					}
					break;
				case "key":
					EngineHost.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
					break;
				case "axis":
					// A gamepad axis (the stick, the d-pad, a trigger) held at a value until set again.
					string[] axis = arg.Split(' ');
					EngineHost.SetAxis(axis[0], float.Parse(axis[1], CultureInfo.InvariantCulture));
					break;
				case "swipe":
					// A finger drawn across the screen in a sixth of a second: x1 y1 x2 y2 in pixels.
					float[] p = arg.Split(' ').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
					EngineHost.Swipe(new Vector2(p[0], p[1]), new Vector2(p[2], p[3]), 5);
					break;
				case "tilt":
					// The sniper game aims by tilting the device: the accelerometer's x and y.
					string[] xy = arg.Split(' ');
					EngineHost.Acceleration = new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture), -1f);
					break;
				case "wait":
					EngineHost.RunSeconds(float.Parse(arg, CultureInfo.InvariantCulture));
					return true;
				case "pause":
					EngineHost.Pause(true);
					break;
				case "resume":
					EngineHost.Pause(false);
					break;
				case "screen":
					Console.WriteLine(Scenes.ScreenText());
					return true;
				default:
					return false;
			}
			EngineHost.Frames(FramesAfterAction);
			return true;
		}
	}
}
