/*
 * Moves the object's local position linearly through each animationData entry in turn; Play stops
 * any running pass and starts again from the first entry.
 */
using System.Collections;
using UnityEngine;

namespace Garage
{
	/// Moves its object's local position through animationData, each step from positionFrom to
	/// positionTo over its duration.
	public class GameObjectAnimation : MonoBehaviour
	{
		[System.Serializable]
		public class AnimationData
		{
			public Vector3 positionFrom;
			public Vector3 positionTo;
			public float duration = 1f;
		}

		public AnimationData[] animationData = { new AnimationData() };

		public void Play()
		{
			Stop();
			StartCoroutine(Animate());
		}

		public void Stop()
		{
			StopAllCoroutines();
		}

		IEnumerator Animate()
		{
			foreach(var data in animationData)
			{
				// At t 0.5 of a 1 s step the object is halfway; a duration of 0 or less skips the
				// loop and snaps to positionTo.
				for(float t = 0; t < data.duration; t += Time.deltaTime)
				{
					transform.localPosition = Vector3.Lerp(data.positionFrom, data.positionTo, t / data.duration);
					yield return null;
				}
				transform.localPosition = data.positionTo;
			}
		}
	}
}
