// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour):
// only the members the scripts call. The engine's frame loop and messages are in Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		string objectName;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }

		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }

		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

		public override string ToString() { return name; }

		/// <summary>Destroys at once: OnDestroy runs on every woken script, children go too.</summary>
		public static void Destroy(Object obj)
		{
			if (obj is GameObject go)
				Host.DestroyGameObject(go);
			else if (obj is Component c && !c.destroyed)
				Host.DestroyComponent(c);
			else if (obj != null)
				obj.destroyed = true;
		}

		/// <summary>
		/// Does nothing in this stub; Unity marks the object to survive loading a new scene.
		/// </summary>
		public static void DontDestroyOnLoad(Object obj) { }

		public static Object FindObjectOfType(Type type)
		{
			return Host.ActiveComponents().FirstOrDefault(type.IsInstanceOfType);
		}

		public static T FindObjectOfType<T>() where T : Object { return Host.ActiveComponents().OfType<T>().FirstOrDefault(); }

		public static T[] FindObjectsOfType<T>() where T : Object { return Host.ActiveComponents().OfType<T>().ToArray(); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		bool active = true;

		public int layer;
		public Transform transform { get; }

		public GameObject(string name = "New Game Object")
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			Host.objects.Add(this);
		}

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (active == value)
				return;
			active = value;
			if (activeInHierarchy)
				Host.Wake(this);
			else
				Host.DropRoutines();
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (!components.Any(req.type.IsInstanceOfType))
					AddComponent(req.type);
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (activeInHierarchy)
				Host.Wake(this);
			return c;
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

		/// <summary>This object's and its children's, depth first, on active objects only.</summary>
		public T[] GetComponentsInChildren<T>()
		{
			var found = new List<T>();
			Collect(found);
			return found.ToArray();
		}

		void Collect<T>(List<T> found)
		{
			if (!activeInHierarchy)
				return;
			found.AddRange(components.OfType<T>());
			foreach (Transform child in transform)
				child.gameObject.Collect(found);
		}

		public static GameObject Find(string name)
		{
			// Matches only the object's whole name; Unity also accepts a hierarchy path with
			// slashes.
			return Host.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		}

		/// <summary>Calls the named method on every script of this object, with the argument where it takes one.</summary>
		public void SendMessage(string methodName, object value = null)
		{
			foreach (var mb in components.OfType<MonoBehaviour>().ToArray())
				Host.Call(mb, methodName, value);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }

		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.parent)
			{
				var c = t.gameObject.GetComponent<T>();
				if (c != null)
					return c;
			}
			return default(T);
		}

		public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain property here, so setting it calls nothing; in Unity, switching it on or off
		/// runs the script's OnEnable or OnDisable.
		/// </summary>
		public bool enabled { get; set; } = true;
		public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal IEnumerator routine;
		internal object wait;
		internal int frame;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(string methodName)
		{
			var routine = (IEnumerator)Host.Find(GetType(), methodName, 0).Invoke(this, null);
			return Host.Start(new Coroutine { owner = this, methodName = methodName, routine = routine });
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Host.Start(new Coroutine { owner = this, routine = routine });
		}

		public void StopCoroutine(string methodName)
		{
			Host.Stop(c => c.owner == this && c.methodName == methodName);
		}

		public void StopAllCoroutines()
		{
			Host.Stop(c => c.owner == this);
		}
	}
}
