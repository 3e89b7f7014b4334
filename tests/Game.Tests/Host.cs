using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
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
			EngineHost.Reset();
			ForgetLastRun();
			Scenes.Start(game);
		}

		/// <summary>
		/// Tests share one process, so the statics of the game's code would still point at the last
		/// run's objects, which a new start of the app would not have: singleton registries, event
		/// subscribers that are destroyed objects, KeychainPrefs' held batch and the analytics session.
		/// </summary>
		static void ForgetLastRun()
		{
			const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			foreach (Type type in typeof(LoadingScript).Assembly.GetTypes())
			{
				if (type.ContainsGenericParameters)
				{
					continue;
				}
				Type baseType = type.BaseType;
				if (baseType != null && baseType.IsGenericType && baseType.GetGenericTypeDefinition() == typeof(Singleton<>))
				{
					((IDictionary)baseType.GetField("instances", statics).GetValue(null)).Clear();
				}
				foreach (FieldInfo field in type.GetFields(statics))
				{
					if (field.IsInitOnly || field.IsLiteral)
					{
						continue;
					}
					Delegate handlers = field.GetValue(null) as Delegate;
					if (handlers != null)
					{
						Delegate kept = null;
						foreach (Delegate d in handlers.GetInvocationList())
						{
							UnityEngine.Object target = d.Target as UnityEngine.Object;
							if (ReferenceEquals(target, null) || target != null)
							{
								kept = Delegate.Combine(kept, d);
							}
						}
						field.SetValue(null, kept);
					}
				}
			}
			typeof(KeychainPrefs).GetField("batchMode", statics).SetValue(null, false);
			((IDictionary)typeof(KeychainPrefs).GetField("pending", statics).GetValue(null)).Clear();
			typeof(StatsTracking).GetField("sessionStarted", statics).SetValue(null, false);
		}

		/// <summary>One line of player input, as the start program reads it.</summary>
		public static void Do(string command)
		{
			Assert.True(Program.Run(command), "unknown command " + command);
		}

		/// <summary>A click on a button that must be on screen.</summary>
		public static void Click(string name)
		{
			Assert.True(EngineHost.FindAnyByName(name, true) != null, "nothing active named " + name + "\n" + Screen());
			Do("click " + name);
		}

		public static string Screen()
		{
			return Scenes.ScreenText();
		}
	}
}
