// Stand-in for the Unity engine's rendering, audio and animation components the scripts touch (Light,
// LensFlare, ReflectionProbe, Material, Mesh, MeshFilter, Renderer, AudioSource, AudioClip, AnimationCurve).
// Nothing is drawn or heard: they hold the values the scripts set, for a host to read.
using System.Linq;

namespace UnityEngine
{
	public class Light : Behaviour
	{
		public float range = 10f;
		public float spotAngle = 30f;
		public float intensity = 1f;
	}

	public class LensFlare : Behaviour
	{
		public float brightness = 1f;
	}

	public class ReflectionProbe : Behaviour { }

	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class Mesh : Object
	{
		public Bounds bounds;
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class Renderer : Component
	{
		public Bounds bounds;
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	/// <summary>Plays nothing: isPlaying holds from Play until the clip's length has passed in frame time.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		float startTime = float.NegativeInfinity;

		public bool isPlaying { get { return clip != null && Time.time - startTime < clip.length; } }
		public void Play() { startTime = Time.time; }
		public void Stop() { startTime = float.NegativeInfinity; }
	}

	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	/// <summary>Straight lines between its keys, flat past the ends.</summary>
	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys.OrderBy(k => k.time).ToArray(); }

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}

		public float Evaluate(float time)
		{
			if (keys.Length == 0)
				return 0f;
			if (time <= keys[0].time)
				return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (time <= keys[i].time)
					return Mathf.Lerp(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
			return keys[keys.Length - 1].value;
		}
	}
}
