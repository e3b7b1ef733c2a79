// Stand-in for the Unity engine's player loop: the part of the engine that a host (the example or a test)
// drives. Frame runs one frame; Reset empties the scene and the engine's global state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public static class Host
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		/// <summary>Runs one frame of deltaTime seconds: Start, FixedUpdate, Update, coroutines, LateUpdate, end of frame.</summary>
		public static void Frame(float deltaTime = 0.02f)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Time.frameCount++;
			foreach (var mb in Running().Where(m => !m.started).ToArray())
			{
				mb.started = true;
				Call(mb, "Start");
			}
			foreach (var message in new[] { "FixedUpdate", "Update" })
				foreach (var mb in Running().ToArray())
					if (mb.isActiveAndEnabled && !mb.destroyed)
						Call(mb, message);
			Resume(c => c.wait == null && c.frame < Time.frameCount);
			foreach (var mb in Running().ToArray())
				if (mb.isActiveAndEnabled && !mb.destroyed)
					Call(mb, "LateUpdate");
			Resume(c => c.wait is WaitForEndOfFrame);
		}

		/// <summary>Destroys every object (OnDestroy runs) and sets time, screen, layers and random back.</summary>
		public static void Reset()
		{
			// OnDestroy may make new objects (a singleton read again), so go on until none is left.
			while (objects.Count > 0)
				foreach (var go in objects.Where(o => o.transform.parent == null).ToArray())
					DestroyGameObject(go);
			routines.Clear();
			Time.Reset();
			Screen.SetResolution(1920, 1080, true);
			LayerMask.ResetNames();
			Random.InitState(0);
			Shader.globalMaximumLOD = int.MaxValue;
		}

		internal static IEnumerable<Component> ActiveComponents()
		{
			return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).ToArray();
		}

		static IEnumerable<MonoBehaviour> Running()
		{
			return ActiveComponents().OfType<MonoBehaviour>().Where(m => m.enabled && m.awoken);
		}

		internal static void Wake(GameObject go)
		{
			foreach (var mb in go.components.OfType<MonoBehaviour>().Where(m => !m.awoken).ToArray())
			{
				mb.awoken = true;
				Call(mb, "Awake");
			}
			foreach (Transform child in go.transform)
				if (child.gameObject.activeSelf)
					Wake(child.gameObject);
		}

		internal static void DestroyGameObject(GameObject go)
		{
			if (go.destroyed)
				return;
			foreach (Transform child in go.transform)
				DestroyGameObject(child.gameObject);
			foreach (var c in go.components.ToArray())
				DestroyComponent(c);
			go.destroyed = true;
			go.transform.SetParent(null, false);
			objects.Remove(go);
			DropRoutines();
		}

		internal static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour mb && mb.awoken)
				Call(mb, "OnDestroy");
			c.destroyed = true;
			if (!(c is Transform))
				c.gameObject.components.Remove(c);
		}

		internal static MethodInfo Find(Type type, string name, int parameters)
		{
			var key = (type, name, parameters);
			if (!methods.TryGetValue(key, out var method))
			{
				for (var t = type; method == null && t != null; t = t.BaseType)
					method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
				methods[key] = method;
			}
			return method;
		}

		/// <summary>Calls a script's message method, if it has one, with the argument where it takes one.</summary>
		internal static void Call(MonoBehaviour mb, string name, object value = null)
		{
			var method = Find(mb.GetType(), name, 1);
			var args = method != null ? new[] { value } : null;
			method = method ?? Find(mb.GetType(), name, 0);
			if (method == null)
				return;
			try
			{
				method.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		internal static Coroutine Start(Coroutine c)
		{
			routines.Add(c);
			Step(c);
			return c;
		}

		internal static void Stop(Predicate<Coroutine> match)
		{
			foreach (var c in routines.Where(c => match(c)))
				c.done = true;
			routines.RemoveAll(match);
		}

		internal static void DropRoutines()
		{
			Stop(c => c.owner.destroyed || !c.owner.gameObject.activeInHierarchy);
		}

		static void Resume(Func<Coroutine, bool> due)
		{
			foreach (var c in routines.Where(due).ToArray())
				if (!c.done)
					Step(c);
		}

		static void Step(Coroutine c)
		{
			if (c.routine.MoveNext())
			{
				c.wait = c.routine.Current;
				c.frame = Time.frameCount;
			}
			else
			{
				c.done = true;
				routines.Remove(c);
			}
		}
	}
}
