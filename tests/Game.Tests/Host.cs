using System;
using System.IO;
using GameStart;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// Starts the game as the start program does, with its saved values in a fresh folder, and
	/// plays the player's input through the same commands.
	/// </summary>
	public static class Host
	{
		public static void Start(string game = "ChaseScene", bool keepSaves = false)
		{
			if (!keepSaves)
			{
				string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(dir);
				Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
			}
			Scenes.Start(game);
		}

		/// <summary>One line of player input, as the start program reads it.</summary>
		public static void Do(string command)
		{
			Assert.True(Program.Run(command), "unknown command " + command);
		}

		public static string Screen()
		{
			return Scenes.ScreenText();
		}
	}
}
