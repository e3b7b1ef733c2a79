/*
 * Keeps a rolling list of traffic car snapshots and replays it backwards. Each FixedUpdate either
 * appends one snapshot and trims the oldest, or applies and drops the newest. Rewind makes the
 * cars kinematic; when the list empties, State returns to Recording and each car is made dynamic
 * again and called with InitAfterTimeRewind.
 */
using System.Collections.Generic;
using System.Linq;
using ParkingGame.Traffic_v2;
using UnityEngine;

namespace ParkingGame
{
	// Records the traffic cars' poses each physics step (the last recordSeconds) and plays them back,
	// newest first, on Rewind; the cars pause meanwhile and are set on their path again at the end.
	public class GameStateRecorder : MonoBehaviour
	{
		public enum RecorderState
		{
			Recording,
			Rewinding
		}

		private struct CarPose
		{
			public TrafficCarBehaviour car;
			public Vector3 position;
			public Quaternion rotation;
		}

		private static GameStateRecorder _instance;

		public float recordSeconds = 5f;

		private readonly List<CarPose[]> _frames = new List<CarPose[]>();

		public static GameStateRecorder Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<GameStateRecorder>();
					if (_instance == null)
					{
						_instance = new GameObject("GameStateRecorder").AddComponent<GameStateRecorder>();
					}
				}
				return _instance;
			}
		}

		public RecorderState State
		{ get; private set; }

		public void Rewind()
		{
			// Ignored when already rewinding or empty, so FixedUpdate never reads an empty list.
			if (State == RecorderState.Rewinding || _frames.Count == 0)
			{
				return;
			}
			State = RecorderState.Rewinding;
			foreach (var car in FindObjectsOfType<TrafficCarBehaviour>())
			{
				car.CarRigidbody.isKinematic = true;
			}
		}

		private void FixedUpdate()
		{
			if (State == RecorderState.Recording)
			{
				_frames.Add(FindObjectsOfType<TrafficCarBehaviour>().Select(c => new CarPose { car = c, position = c.transform.position, rotation = c.transform.rotation }).ToArray());
				// The cap is recordSeconds / fixedDeltaTime, at least 1: 5 s at 0.02 s keeps 250
				// snapshots.
				if (_frames.Count > Mathf.Max(1, Mathf.RoundToInt(recordSeconds / Time.fixedDeltaTime)))
				{
					_frames.RemoveAt(0);
				}
				return;
			}
			// Skips cars destroyed since the snapshot, which compare equal to null.
			foreach (var pose in _frames[_frames.Count - 1].Where(p => p.car != null))
			{
				pose.car.transform.position = pose.position;
				pose.car.transform.rotation = pose.rotation;
			}
			_frames.RemoveAt(_frames.Count - 1);
			if (_frames.Count == 0)
			{
				State = RecorderState.Recording;
				foreach (var car in FindObjectsOfType<TrafficCarBehaviour>())
				{
					car.CarRigidbody.isKinematic = false;
					car.InitAfterTimeRewind();
				}
			}
		}
	}
}
