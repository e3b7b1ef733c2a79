// Stand-in for the Unity engine's global services the scripts read: Time, Screen, Random, Debug, LayerMask,
// Shader, Application, the end-of-frame yield and the script attributes.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }

		internal static void Reset()
		{
			deltaTime = time = 0f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}

	public static class Random
	{
		/// <summary>
		/// Seeded with 0, so runs repeat; Unity starts its generator from a varying seed.
		/// </summary>
		static System.Random random = new System.Random(0);

		internal static void InitState(int seed) { random = new System.Random(seed); }
		public static float Range(float min, float max) { return min + (max - min) * (float)random.NextDouble(); }
		/// <summary>The maximum is left out.</summary>
		public static int Range(int min, int max) { return max > min ? random.Next(min, max) : min; }
	}

	public static class Debug
	{
		/// <summary>
		/// Ignores the context and writes to standard output; Unity's console links each entry to
		/// its context object.
		/// </summary>
		public static void Log(object message, Object context = null) { Console.WriteLine(message); }
		public static void LogWarning(object message, Object context = null) { Console.WriteLine("Warning: " + message); }
	}

	public struct LayerMask
	{
		static readonly string[] names = new string[32];

		public int value;

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

		/// <summary>The project's layer names, as the engine's project settings hold them; a host sets them.</summary>
		public static void SetLayerName(int layer, string name) { names[layer] = name; }

		public static int NameToLayer(string name) { return Array.IndexOf(names, name); }

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (var n in layerNames)
				if (NameToLayer(n) >= 0)
					mask |= 1 << NameToLayer(n);
			return mask;
		}

		internal static void ResetNames()
		{
			Array.Clear(names, 0, names.Length);
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
		}

		static LayerMask() { ResetNames(); }
	}

	public static class Shader
	{
		public static int globalMaximumLOD { get; set; } = int.MaxValue;
	}

	public static class Application
	{
		static string dataPath = Path.Combine(Path.GetTempPath(), "ParkingGame");

		/// <summary>The folder where saved data lives; a host may point it elsewhere.</summary>
		public static string persistentDataPath
		{
			// The folder is under the system temp path, is created on each read and can be set; in
			// Unity this path is read-only and chosen per platform.
			get { Directory.CreateDirectory(dataPath); return dataPath; }
			set { dataPath = value; }
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class SelectionBaseAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public readonly Type type;
		public RequireComponent(Type type) { this.type = type; }
	}
}
