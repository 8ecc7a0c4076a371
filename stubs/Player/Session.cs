// Stand-in for the Unity player: one run of the game. It builds the scenes through the scene table,
// runs the frames, feeds the input and carries out the typed commands.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Player
{
	public class Session
	{
		// Game time run after each command, so that the screens' short timers fire.
		public const float SettleSeconds = 1f;

		readonly TextWriter m_out;
		readonly TextWriter m_log;

		public Session(string dataDir, int seed, bool phone, TextWriter output)
		{
			m_out = output;
			Directory.CreateDirectory(dataDir);
			m_log = TextWriter.Synchronized(new StreamWriter(Path.Combine(dataDir, "Player.log"), false) { AutoFlush = true });
			Application.logMessageReceived += OnLog;
			PlayerLoop.Reset();
			UnityEngine.Random.InitState(seed);
			Application.persistentDataPath = dataDir;
			Application.isMobilePlatform = phone;
			PlayerLoop.sceneBuilder = name => SceneTable.Builder(name, phone);
			SceneTable.RegisterZones();
		}

		public bool quit { get; private set; }

		// Loads the first scene and runs until it has settled.
		public void Start(string scene)
		{
			Application.LoadLevel(scene);
			Run(SettleSeconds);
		}

		public void Stop()
		{
			Application.logMessageReceived -= OnLog;
			m_log.Dispose();
		}

		void OnLog(string condition, string stackTrace, LogType type)
		{
			m_log.WriteLine(type + ": " + condition);
			if (type == LogType.Error || type == LogType.Exception)
			{
				m_out.WriteLine("error: " + condition);
				m_log.WriteLine(stackTrace);
			}
		}

		public void Frames(int count)
		{
			for (int i = 0; i < count && !quit; i++)
			{
				PlayerLoop.Frame();
				if (PlayerLoop.quitRequested)
				{
					PlayerLoop.Broadcast("OnApplicationQuit");
					quit = true;
					m_out.WriteLine("the game has quit");
				}
			}
		}

		public void Run(float seconds)
		{
			Frames((int)Math.Round(seconds / PlayerLoop.frameTime));
		}

		// Carries out a typed command, then lets the game settle.
		public void Execute(string line)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				return;
			}
			string argument = words.Length > 1 ? words[1].Trim() : string.Empty;
			switch (words[0])
			{
				case "click":
					Click(argument);
					break;
				case "drag":
					Drag(argument);
					break;
				case "key":
					KeyCode key;
					if (!Enum.TryParse(argument, true, out key))
					{
						m_out.WriteLine("no key " + argument);
						return;
					}
					UnityEngine.Input.SetKey(key, true);
					Frames(1);
					UnityEngine.Input.SetKey(key, false);
					break;
				case "type":
					UnityEngine.Input.Type(argument);
					break;
				case "wait":
					Run(float.Parse(argument, CultureInfo.InvariantCulture));
					break;
				case "look":
					Look.Write(m_out);
					return;
				case "focus":
					PlayerLoop.Broadcast("OnApplicationFocus", argument != "off");
					break;
				case "quit":
					quit = true;
					return;
				default:
					m_out.WriteLine("commands: click NAME[#n] | click X Y | drag NAME[#n] X Y | drag X Y X Y | key KEYCODE | type TEXT | wait SECONDS | look | focus off|on | quit");
					return;
			}
			Frames(1);
			Run(SettleSeconds);
		}

		void Click(string argument)
		{
			Vector2 point;
			if (Aim(argument, out point))
			{
				Press();
				UnityEngine.Input.SetMouseButton(0, false);
			}
		}

		void Drag(string argument)
		{
			string[] words = argument.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			Vector2 from;
			Vector2 to;
			if (words.Length < 3 || !TryPoint(words, words.Length - 2, out to) || !Aim(string.Join(" ", words, 0, words.Length - 2), out from))
			{
				m_out.WriteLine("drag NAME[#n] X Y | drag X Y X Y");
				return;
			}
			Press();
			MouseResponder.pointerTarget = null;
			const int steps = 15;
			for (int i = 1; i <= steps; i++)
			{
				UnityEngine.Input.mousePosition = from + new Vector2((to.x - from.x) * i / steps, (to.y - from.y) * i / steps);
				Frames(1);
			}
			UnityEngine.Input.SetMouseButton(0, false);
		}

		void Press()
		{
			UnityEngine.Input.SetMouseButton(0, true);
			Frames(1);
		}

		// Points the mouse at the named object, or at a point; false where the mouse cannot reach the object.
		bool Aim(string argument, out Vector2 point)
		{
			string[] words = argument.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (TryPoint(words, 0, out point) && words.Length == 2)
			{
				MouseResponder.pointerTarget = null;
				UnityEngine.Input.mousePosition = point;
				Frames(1);
				return true;
			}
			GameObject target = Look.Find(argument);
			if (target == null)
			{
				m_out.WriteLine("nothing is named " + argument);
				return false;
			}
			MouseResponder responder = target.GetComponent<MouseResponder>();
			if (responder == null || !responder.enabled || !Visible(responder, target, out point))
			{
				m_out.WriteLine(argument + " is out of the mouse's reach");
				return false;
			}
			UnityEngine.Input.mousePosition = point;
			Frames(1);
			return true;
		}

		// A point where the mouse reaches the object, as a user would find one: its middle, or another
		// point of its picture that nothing nearer covers. An object with no picture is aimed at by name.
		static bool Visible(MouseResponder responder, GameObject target, out Vector2 point)
		{
			point = target.transform.position;
			var sprite = responder as Sprite;
			if (sprite != null && sprite.Contains(point))
			{
				MouseResponder.pointerTarget = null;
				float reach = Math.Max(sprite.width * target.transform.localScale.x, sprite.height * target.transform.localScale.y);
				for (int i = -1; i < 121; i++)
				{
					Vector2 candidate = i < 0 ? point : point + new Vector2(reach * ((i % 11) / 10f - 0.5f), reach * ((i / 11) / 10f - 0.5f));
					if (sprite.Contains(candidate) && MouseResponder.Pick(candidate) == responder)
					{
						point = candidate;
						return true;
					}
				}
				return false;
			}
			MouseResponder.pointerTarget = target;
			return MouseResponder.Pick(point) == responder;
		}

		static bool TryPoint(string[] words, int index, out Vector2 point)
		{
			float x = 0f;
			float y = 0f;
			bool parsed = words.Length >= index + 2
				&& float.TryParse(words[index], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
				&& float.TryParse(words[index + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
			point = new Vector2(x, y);
			return parsed;
		}
	}
}
