using System.Collections.Generic;
using System.Linq;
using ParkingGame.Traffic_v2;
using UnityEngine;

namespace ParkingGame.TrafficCommon
{
	// A crossroad with lights: one entry (a road group ending here) has green at a time, switching every
	// greenTime seconds; cars waiting at an entry are let on when it turns green.
	public class TrafficCrossroad : MonoBehaviour
	{
		public List<TrafficGroup> entries = new List<TrafficGroup>();
		public float greenTime = 10f;
		public int greenEntry;
		// Cars on the crossroad, from entering it to the next group's first point.
		public List<TrafficCarBehaviour> cars = new List<TrafficCarBehaviour>();

		private readonly Dictionary<TrafficCarBehaviour, TrafficGroup> _waiting = new Dictionary<TrafficCarBehaviour, TrafficGroup>();
		private float _lightTime;

		private void Awake()
		{
			foreach (var entry in entries)
			{
				entry.crossroad = this;
				foreach (var connection in entry.connections.Where(c => c.group.points.Count > 0))
				{
					connection.group.points[0].crossing = this;
				}
			}
		}

		private void Update()
		{
			_lightTime += Time.deltaTime;
			if (_lightTime < greenTime || entries.Count == 0)
			{
				return;
			}
			_lightTime = 0f;
			greenEntry = (greenEntry + 1) % entries.Count;
			foreach (var car in _waiting.Where(w => w.Value == entries[greenEntry]).Select(w => w.Key).ToList())
			{
				Enter(car);
				car.NotifyIsGreenLight();
			}
		}

		public bool IsGreen(TrafficGroup entry)
		{
			int index = entries.IndexOf(entry);
			return index < 0 || index == greenEntry;
		}

		public void Wait(TrafficCarBehaviour car, TrafficGroup entry)
		{
			_waiting[car] = entry;
			car.WaitingOnCrossroad = true;
		}

		public void Enter(TrafficCarBehaviour car)
		{
			_waiting.Remove(car);
			car.WaitingOnCrossroad = false;
			car.OnCrossroad = true;
			if (!cars.Contains(car))
			{
				cars.Add(car);
			}
		}

		public void Remove(TrafficCarBehaviour car)
		{
			_waiting.Remove(car);
			cars.Remove(car);
			car.WaitingOnCrossroad = false;
			car.OnCrossroad = false;
		}
	}
}
