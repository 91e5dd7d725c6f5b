// Stand-in for the Unity engine (UnityEngine): objects, components and the scene hierarchy.
// A plain replacement that lets the game's scripts run outside the engine; EngineLoop drives it.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; } = string.Empty;

		public static T Instantiate<T>(T original) where T : Object
		{
			// Only a GameObject can be cloned in this stub, so a component throws
			// InvalidCastException; Unity clones the component's object and returns the copied
			// component.
			return (T)(object)((GameObject)(object)original).Clone(null);
		}

		public static void Destroy(Object obj)
		{
			// Anything but a GameObject is ignored in this stub, while Unity also removes a
			// component passed here.
			if (obj is GameObject go)
			{
				EngineLoop.QueueDestroy(go);
			}
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		bool active = true;

		public Transform transform { get; }

		public GameObject(string name = "New Game Object")
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
		}

		public bool activeSelf => active;

		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			active = value;
			if (!was && activeInHierarchy)
			{
				EngineLoop.Enable(this);
			}
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this };
			components.Add(component);
			if (activeInHierarchy)
			{
				EngineLoop.Enable(this, component);
			}
			return component;
		}

		public T GetComponent<T>() where T : class
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public T[] GetComponents<T>() where T : class
		{
			return components.OfType<T>().ToArray();
		}

		public T GetComponentInChildren<T>() where T : class
		{
			if (!activeInHierarchy)
			{
				return null;
			}
			T found = GetComponent<T>();
			foreach (Transform child in transform)
			{
				found = found ?? child.gameObject.GetComponentInChildren<T>();
			}
			return found;
		}

		internal GameObject Clone(Transform parent)
		{
			GameObject copy = new GameObject(name) { active = active };
			copy.transform.localPosition = transform.localPosition;
			copy.transform.rotation = transform.rotation;
			foreach (Component component in components.Skip(1))
			{
				copy.components.Add(component.CopyTo(copy));
			}
			foreach (Transform child in transform)
			{
				child.gameObject.Clone(copy.transform);
			}
			copy.transform.parent = parent;
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform => gameObject.transform;

		public new string name { get => gameObject.name; set => gameObject.name = value; }

		public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

		public T GetComponentInChildren<T>() where T : class => gameObject.GetComponentInChildren<T>();

		internal virtual Component CopyTo(GameObject owner)
		{
			Component copy = (Component)MemberwiseClone();
			copy.gameObject = owner;
			return copy;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		public static void print(object message)
		{
			Debug.Log(message);
		}

		internal override Component CopyTo(GameObject owner)
		{
			MonoBehaviour copy = (MonoBehaviour)base.CopyTo(owner);
			copy.awoken = copy.started = false;
			return copy;
		}
	}

	public class Transform : Component, IEnumerable
	{
		readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;

		public Vector3 localPosition { get; set; }
		public Quaternion rotation { get; set; } = Quaternion.identity;

		/// <summary>
		/// The parent's rotation and scale are not applied here, unlike Unity, where position is
		/// the full world position.
		/// </summary>
		public Vector3 position => parent == null ? localPosition : parent.position + localPosition;

		public Vector3 eulerAngles => rotation.eulerAngles;

		public Transform parent
		{
			get => parentTransform;
			set
			{
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				if (value != null && gameObject.activeInHierarchy)
				{
					EngineLoop.Enable(gameObject);
				}
			}
		}

		public Transform Find(string childName) => children.FirstOrDefault(d => d.gameObject.name == childName);

		// A copy is walked, so a child may be removed while its siblings are being visited.
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
	}

	public class Rigidbody : Component
	{
		public Quaternion rotation { get; set; } = Quaternion.identity;

		public void MoveRotation(Quaternion rot)
		{
			rotation = rot;
		}
	}
}
