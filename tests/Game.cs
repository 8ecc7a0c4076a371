// A run of the game through the player, for a test: its own data folder and a fixed seed; the
// player's output (with the sounds it prints) is kept, and every error the game logs is collected.
using System;
using System.Collections.Generic;
using System.IO;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public sealed class Game : IDisposable
	{
		public readonly string data;
		public readonly StringWriter output = new StringWriter();
		public readonly List<string> errors = new List<string>();
		readonly Session m_session;
		readonly TextWriter m_console = System.Console.Out;

		public Game(string scene = "main_menu", bool phone = false, string data = null)
		{
			// A fresh temporary folder for each run, so saves from one test never reach another.
			this.data = data ?? Path.Combine(Path.GetTempPath(), "shaman-tests", Guid.NewGuid().ToString("N"));
			Application.logMessageReceived += OnLog;
			// Redirected before the session starts, so everything the player prints, including
			// played sounds, lands in output.
			System.Console.SetOut(output);
			// Fixed seed 7, so levels lay out the same way on every run.
			m_session = new Session(this.data, 7, phone, output);
			m_session.Start(scene);
		}

		// The main menu of a new game, with the player created in the first-start dialog.
		public static Game WithPlayer(string name = "Ann", bool phone = false)
		{
			var game = new Game("main_menu", phone);
			// Types the name into the first-start dialog and confirms it with Return.
			game.Do("type " + name, "key Return");
			return game;
		}

		void OnLog(string condition, string stackTrace, LogType type)
		{
			// Only LogType.Exception is collected. Debug.LogError messages do not fail a test.
			if (type == LogType.Exception)
			{
				errors.Add(condition + "\n" + stackTrace);
			}
		}

		public void Do(params string[] commands)
		{
			foreach (string command in commands)
			{
				m_session.Execute(command);
			}
		}

		// The object of that name, as the player's commands name it (NAME or NAME#n).
		public static GameObject Find(string name)
		{
			return Look.Find(name);
		}

		public static T Get<T>(string name) where T : Component
		{
			return Find(name).GetComponent<T>();
		}

		public static string Text(string name)
		{
			return Get<TextMesh>(name).text;
		}

		// The object's name as the player's commands give it: NAME#n.
		public static string NameOf(GameObject target)
		{
			int n = 1;
			// Counts n up from 1 until the command name finds this very object. It returns only if
			// Find can reach the target.
			while (Find(target.name + "#" + n) != target)
			{
				n++;
			}
			return target.name + "#" + n;
		}

		public void Click(GameObject target)
		{
			Do("click " + NameOf(target));
		}

		public bool quit
		{
			get { return m_session.quit; }
		}

		public void Dispose()
		{
			// The console and the log handler are restored before the assertion, so a failing test
			// still leaves the next one a clean setup.
			m_session.Stop();
			System.Console.SetOut(m_console);
			Application.logMessageReceived -= OnLog;
			Assert.Empty(errors);
		}
	}
}
