// Stand-in for Unity's player loop: it builds the scenes that the player hands it (Awake once all of
// a scene's objects exist), sends the engine messages, found by name whatever their access (Start
// before an object's first Update, Update, OnDestroy, and the application messages), runs coroutines
// and delayed calls, and destroys objects at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		static int s_frame;
		static int s_loading;
		static readonly List<MonoBehaviour> s_toAwake = new List<MonoBehaviour>();
		static readonly List<Object> s_toDestroy = new List<Object>();
		static readonly List<Action> s_pendingLoads = new List<Action>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<MonoBehaviour, string>> s_invokes = new List<KeyValuePair<MonoBehaviour, string>>();
		static readonly List<float> s_invokeTimes = new List<float>();
		static readonly Dictionary<Tuple<Type, string>, MethodInfo> s_messages = new Dictionary<Tuple<Type, string>, MethodInfo>();
		internal static readonly List<GameObject> sceneObjects = new List<GameObject>();

		// The player's frame, in seconds.
		public static float frameTime = 0.02f;

		// Set by the player: gives the action that builds a scene's objects, or null for a scene outside the build.
		public static Func<string, Action> sceneBuilder;

		public static bool quitRequested { get; internal set; }

		public static float time
		{
			get { return (float)(s_frame * (double)frameTime); }
		}

		// The objects of the loaded scenes, in the order they were made.
		public static IEnumerable<GameObject> objects
		{
			get { return sceneObjects.ToArray(); }
		}

		internal static void Register(GameObject go)
		{
			sceneObjects.Add(go);
		}

		internal static void Added(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null)
			{
				return;
			}
			if (s_loading > 0)
			{
				s_toAwake.Add(mb);
			}
			else
			{
				Awake(mb);
			}
		}

		internal static void AwakeCopies(IEnumerable<Object> copies)
		{
			foreach (Object o in copies)
			{
				if (o is Component c)
				{
					Added(c);
				}
			}
		}

		static void Awake(MonoBehaviour mb)
		{
			// Awake runs here even for an inactive object, while Unity holds Awake back until the
			// object is first active.
			if (!mb.m_awoken && !mb.m_destroyed)
			{
				mb.m_awoken = true;
				Send(mb, "Awake");
			}
		}

		// Builds objects as one scene: their Awake runs once all of them exist.
		public static void Build(Action build)
		{
			s_loading++;
			try
			{
				build();
			}
			finally
			{
				s_loading--;
			}
			MonoBehaviour[] toAwake = s_toAwake.ToArray();
			s_toAwake.Clear();
			foreach (MonoBehaviour mb in toAwake)
			{
				Awake(mb);
			}
		}

		internal static void Load(string name, bool additive)
		{
			Action build = sceneBuilder == null ? null : sceneBuilder(name);
			if (build == null)
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			s_pendingLoads.Add(() =>
			{
				if (!additive)
				{
					foreach (GameObject go in sceneObjects.ToArray())
					{
						if (go.transform.parent == null && !go.m_keepOnLoad)
						{
							DestroyNow(go);
						}
					}
				}
				Build(build);
			});
		}

		public static void Frame()
		{
			s_frame++;
			Action[] loads = s_pendingLoads.ToArray();
			s_pendingLoads.Clear();
			foreach (Action load in loads)
			{
				load();
			}
			List<MonoBehaviour> behaviours = Behaviours();
			foreach (MonoBehaviour mb in behaviours)
			{
				if (!mb.m_started && mb.m_awoken && !mb.m_destroyed && mb.isActiveAndEnabled)
				{
					mb.m_started = true;
					Send(mb, "Start");
				}
			}
			foreach (MonoBehaviour mb in behaviours)
			{
				if (mb.m_started && !mb.m_destroyed && mb.isActiveAndEnabled)
				{
					Send(mb, "Update");
				}
			}
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (!c.m_stopped && time >= c.m_resumeTime - 0.0001f)
				{
					Step(c);
				}
			}
			for (int i = 0; i < s_invokes.Count; i++)
			{
				if (time >= s_invokeTimes[i] - 0.0001f)
				{
					KeyValuePair<MonoBehaviour, string> call = s_invokes[i];
					s_invokes.RemoveAt(i);
					s_invokeTimes.RemoveAt(i--);
					if (call.Key != null)
					{
						Send(call.Key, call.Value);
					}
				}
			}
			Object[] toDestroy = s_toDestroy.ToArray();
			s_toDestroy.Clear();
			foreach (Object o in toDestroy)
			{
				DestroyNow(o);
			}
			Input.EndFrame();
		}

		static List<MonoBehaviour> Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in sceneObjects.ToArray())
			{
				foreach (Component c in go.m_components)
				{
					if (c is MonoBehaviour mb)
					{
						list.Add(mb);
					}
				}
			}
			return list;
		}

		// Sends a message to every awake behaviour of an active object, as Unity sends OnApplicationFocus.
		public static void Broadcast(string message, params object[] args)
		{
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.m_awoken && !mb.m_destroyed && mb.gameObject.activeInHierarchy)
				{
					Send(mb, message, args);
				}
			}
		}

		internal static void Send(MonoBehaviour target, string message, params object[] args)
		{
			Type type = target.GetType();
			var key = Tuple.Create(type, message);
			MethodInfo method;
			if (!s_messages.TryGetValue(key, out method))
			{
				for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name == message && m.GetParameters().Length == args.Length)
						{
							method = m;
						}
					}
				}
				s_messages[key] = method;
			}
			if (method != null)
			{
				try
				{
					// A message such as Start declared to return IEnumerator only has its
					// enumerator made here, so its body never runs, whereas Unity runs such a
					// Start as a coroutine.
					method.Invoke(target, args);
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException);
				}
			}
		}

		internal static void StartCoroutine(Coroutine c)
		{
			s_coroutines.Add(c);
			Step(c);
		}

		static void Step(Coroutine c)
		{
			bool alive;
			try
			{
				alive = c.m_owner != null && c.m_owner.gameObject.activeInHierarchy && c.m_routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				alive = false;
			}
			if (!alive)
			{
				c.m_stopped = true;
				s_coroutines.Remove(c);
				return;
			}
			WaitForSeconds wait = c.m_routine.Current as WaitForSeconds;
			c.m_resumeTime = time + (wait != null ? wait.m_Seconds : frameTime * 0.5f);
		}

		internal static void StopCoroutines(Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_coroutines.FindAll(match))
			{
				c.m_stopped = true;
				s_coroutines.Remove(c);
			}
		}

		internal static void Invoke(MonoBehaviour target, string method, float at)
		{
			s_invokes.Add(new KeyValuePair<MonoBehaviour, string>(target, method));
			s_invokeTimes.Add(at);
		}

		internal static void Destroy(Object obj)
		{
			if (obj != null && !s_toDestroy.Contains(obj))
			{
				s_toDestroy.Add(obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null)
			{
				return;
			}
			GameObject go = obj as GameObject;
			if (go == null)
			{
				DestroyComponent(obj as Component);
				return;
			}
			while (go.transform.childCount > 0)
			{
				DestroyNow(go.transform.GetChild(go.transform.childCount - 1).gameObject);
			}
			foreach (Component c in go.m_components.ToArray())
			{
				DestroyComponent(c);
			}
			go.transform.SetParentLocal(null);
			go.m_destroyed = true;
			go.transform.m_destroyed = true;
			sceneObjects.Remove(go);
		}

		static void DestroyComponent(Component c)
		{
			// Destroying a Transform is silently ignored here, while Unity logs an error for it.
			if (c == null || c is Transform)
			{
				return;
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && mb.m_awoken)
			{
				Send(mb, "OnDestroy");
			}
			c.m_destroyed = true;
			c.gameObject.m_components.Remove(c);
		}

		// Ends every scene and forgets all that is pending, for a new start of the player.
		public static void Reset()
		{
			s_pendingLoads.Clear();
			foreach (GameObject go in sceneObjects.ToArray())
			{
				if (go.transform.parent == null)
				{
					DestroyNow(go);
				}
			}
			s_toDestroy.Clear();
			s_coroutines.Clear();
			s_invokes.Clear();
			s_invokeTimes.Clear();
			s_frame = 0;
			quitRequested = false;
			Input.Reset();
		}

		// Takes a hierarchy out of the scene: it becomes an asset (a prefab) that Instantiate copies.
		internal static void MakeAsset(GameObject go)
		{
			go.m_isAsset = true;
			sceneObjects.Remove(go);
			for (int i = 0; i < go.transform.childCount; i++)
			{
				MakeAsset(go.transform.GetChild(i).gameObject);
			}
		}
	}
}
