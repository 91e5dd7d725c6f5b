// Stand-in for the Unity engine (UnityEngine): the frame loop that the player drives.
// Messages are found by name: all Awakes (with OnEnable) when the scene loads, Start before a behaviour's first
// Update, OnEnable when an object becomes active, Update and FixedUpdate for enabled behaviours on active objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		static readonly List<GameObject> roots = new List<GameObject>();
		static readonly List<GameObject> destroyQueue = new List<GameObject>();
		static bool loaded;
		public static bool quitRequested;

		public static IReadOnlyList<GameObject> Roots => roots;

		/// <summary>
		/// Empties the scene and takes the settings afresh.
		/// </summary>
		public static void Reset()
		{
			roots.Clear();
			destroyQueue.Clear();
			loaded = quitRequested = false;
			Screen.Reset();
		}

		public static void AddRoot(GameObject root)
		{
			roots.Add(root);
		}

		/// <summary>
		/// Loads the scene: Awake and OnEnable for every behaviour on an active object.
		/// </summary>
		public static void Load()
		{
			loaded = true;
			foreach (GameObject root in roots.ToList())
			{
				Enable(root);
			}
		}

		public static void Frame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			List<MonoBehaviour> behaviours = roots.ToList().SelectMany(d => Components<MonoBehaviour>(d)).ToList();
			foreach (MonoBehaviour behaviour in behaviours.Where(d => d.enabled && !d.started).ToList())
			{
				behaviour.started = true;
				Send(behaviour, "Start");
			}
			foreach (string message in new[] { "FixedUpdate", "Update" })
			{
				foreach (MonoBehaviour behaviour in behaviours)
				{
					if (behaviour.started && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
					{
						Send(behaviour, message);
					}
				}
			}
			foreach (GameObject go in destroyQueue.ToList())
			{
				go.transform.parent = null;
				roots.Remove(go);
				foreach (MonoBehaviour behaviour in Components<MonoBehaviour>(go, true))
				{
					Send(behaviour, "OnDestroy");
				}
			}
			destroyQueue.Clear();
		}

		internal static void QueueDestroy(GameObject go)
		{
			destroyQueue.Add(go);
		}

		/// <summary>
		/// The components of type T on the objects under root, depth first: the active objects only, or all.
		/// </summary>
		public static IEnumerable<T> Components<T>(GameObject root, bool inactiveToo = false) where T : class
		{
			if (!inactiveToo && !root.activeSelf)
			{
				yield break;
			}
			foreach (T component in root.components.OfType<T>().ToList())
			{
				yield return component;
			}
			foreach (Transform child in root.transform)
			{
				foreach (T component in Components<T>(child.gameObject, inactiveToo))
				{
					yield return component;
				}
			}
		}

		internal static void Enable(GameObject go, Component only = null)
		{
			Transform top = go.transform;
			while (top.parent != null)
			{
				top = top.parent;
			}
			if (!loaded || !roots.Contains(top.gameObject))
			{
				return;
			}
			foreach (MonoBehaviour behaviour in Components<MonoBehaviour>(go).Where(d => only == null || d == only).ToList())
			{
				if (!behaviour.awoken)
				{
					behaviour.awoken = true;
					Send(behaviour, "Awake");
				}
				if (behaviour.enabled)
				{
					Send(behaviour, "OnEnable");
				}
			}
		}

		/// <summary>
		/// Calls the named message if the behaviour has one; an exception is logged and the loop goes on, as the
		/// engine does.
		/// </summary>
		static void Send(MonoBehaviour behaviour, string message)
		{
			for (Type type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
			{
				MethodInfo method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (method != null)
				{
					try
					{
						method.Invoke(behaviour, null);
					}
					catch (TargetInvocationException e)
					{
						Debug.Log("Exception in " + behaviour.GetType().Name + "." + message + ": " + e.InnerException);
					}
					return;
				}
			}
		}
	}
}
