// Stand-in for the Unity engine (the host program): objects, game objects and components.
// Only the members the game calls, doing what Unity does with them, small.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		// As in Unity, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		/// <summary>
		/// Destruction is immediate here, whereas Unity destroys after the current Update loop.
		/// Children that point to this object through parent also stay in the scene, unlike Unity,
		/// which destroys them with it.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (obj is GameObject go)
			{
				go.destroyed = true;
				GameObject.scene.Remove(go);
				foreach (var c in go.components) c.destroyed = true;
			}
			else if (obj is Component c && !c.destroyed)
			{
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
		}

		public static void DontDestroyOnLoad(Object obj)
		{
			var go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null) go.keep = true;
		}

		/// <summary>
		/// Only the original's own components are shallow-copied, and the clone starts active.
		/// Unity instead copies the whole child hierarchy and keeps the original's active state.
		/// </summary>
		public static GameObject Instantiate(GameObject original)
		{
			var copy = new GameObject(original.name + "(Clone)");
			foreach (var c in original.components)
				copy.Attach((Component)c.MemberwiseClone());
			return copy;
		}

		public static Object FindObjectOfType(Type type)
		{
			return FindObjectsOfType(type).FirstOrDefault();
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return GameObject.scene.Where(go => go.activeInHierarchy).SelectMany(go => go.components).Where(type.IsInstanceOfType).ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal bool keep, isAsset;
		public GameObject parent;

		public bool activeSelf { get; private set; } = true;
		internal bool kept { get { return keep || (parent != null && parent.kept); } }
		public bool activeInHierarchy { get { return activeSelf && (parent == null || parent.activeInHierarchy); } }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			isAsset = Resources.loading;
			if (!isAsset) scene.Add(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)Attach((Component)Activator.CreateInstance(typeof(T), true));
		}

		public Component AddComponent(Type type)
		{
			return Attach((Component)Activator.CreateInstance(type, true));
		}

		internal Component Attach(Component c)
		{
			c.gameObject = this;
			c.name = name;
			c.destroyed = false;
			if (c is MonoBehaviour mb) mb.routines = new List<Coroutine>();
			components.Add(c);
			if (!isAsset) c.Call("Awake");
			return c;
		}

		public T GetComponent<T>() where T : class
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public void SetActive(bool value) { activeSelf = value; }
	}

	public class Component : Object
	{
		public GameObject gameObject;

		// Calls a message such as Awake, Start or OnGUI, when the component has it.
		internal void Call(string message)
		{
			for (var t = GetType(); t != null && t != typeof(Component); t = t.BaseType)
			{
				var m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m == null) continue;
				object result;
				try { result = m.Invoke(this, null); }
				catch (TargetInvocationException e)
				{
					Debug.LogError(e.InnerException);
					return;
				}
				if (result is IEnumerator routine && this is MonoBehaviour mb) mb.StartCoroutine(routine);
				return;
			}
		}
	}

	public class MonoBehaviour : Component
	{
		internal List<Coroutine> routines = new List<Coroutine>();
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var coroutine = new Coroutine(routine);
			routines.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditModeAttribute : Attribute { }
}
