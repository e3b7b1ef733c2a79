using System.Collections.Generic;
using ParkingGame.TrafficCommon;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
	// Starts the scene's traffic cars on their routes, hands out horn clips and takes cars off the road.
	public class TrafficManager : MonoBehaviour
	{
		private static TrafficManager _instance;

		public List<AudioClip> hornClips = new List<AudioClip>();

		// Looked up on first use: cars read it in their Awake.
		public static TrafficManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<TrafficManager>();
				}
				return _instance;
			}
		}

		// Each car starts on its route; a route with a start trigger waits for the player vehicle.
		private void Start()
		{
			foreach (var car in FindObjectsOfType<TrafficCarBehaviour>())
			{
				var route = car.GetComponent<RouteWrapperBase>();
				car.Init(route != null && route.startTrigger != null);
			}
		}

		public AudioClip GetRandomCarHornAudio()
		{
			return hornClips.Count > 0 ? hornClips[Random.Range(0, hornClips.Count)] : null;
		}

		// crashed: the car leaves after a crash; false: it left at its road end.
		public void DisableVehicle(TrafficCarBehaviour car, bool crashed)
		{
			car.DisableCar();
			car.gameObject.SetActive(false);
			Debug.Log(crashed ? "TRAFFIC: crashed car taken off the road" : "TRAFFIC: car taken off at its road end", car);
		}
	}
}
