using System.Collections.Generic;
using ParkingGame.Traffic_v2;
using UnityEngine;

namespace ParkingGame.TrafficCommon
{
	// A traffic car's route: it starts at startGroup's first point and at each group's end goes on to
	// one of the group's connections. Holds the groups driven so far and the point reached.
	public class RouteWrapperBase : MonoBehaviour
	{
		public TrafficGroup startGroup;
		// Set for a triggered start: the car waits until the player vehicle enters it.
		public RouteStartTrigger startTrigger;
		// The crossroad the car waits at or is on.
		public TrafficCrossroad lastCrossing;
		// Index in GetNextGroups() of the group taken at this group's end; -1 until chosen.
		public int nextCrossroadDirection = -1;
		public List<TrafficGroup> path = new List<TrafficGroup>();

		private int _groupIndex;
		private int _pointIndex;
		private TrafficCarBehaviour _car;

		// Index in path of the group the car is on; setting it starts at that group's first point.
		public int currentGroupOnPath
		{
			get { return _groupIndex; }
			set
			{
				_groupIndex = value;
				_pointIndex = 0;
			}
		}

		private TrafficGroup CurrentGroup
		{
			get
			{
				if (path.Count == 0)
				{
					path.Add(startGroup);
				}
				return path[_groupIndex];
			}
		}

		private void Awake()
		{
			_car = GetComponent<TrafficCarBehaviour>();
		}

		public void SetTriggeredStartEvent()
		{
			if (startTrigger != null)
			{
				startTrigger.PlayerEntered -= OnStartTriggered;
				startTrigger.PlayerEntered += OnStartTriggered;
			}
		}

		private void OnStartTriggered()
		{
			_car.Triggered = true;
		}

		public TrafficPointData GetCurrentPoint()
		{
			return CurrentGroup.points[_pointIndex];
		}

		// The group's next point, or at its end the first point of the chosen next group.
		public TrafficPointData GetNextPoint()
		{
			if (HasNextPoint())
			{
				_pointIndex++;
				return GetCurrentPoint();
			}
			var groups = GetNextGroups();
			if (nextCrossroadDirection == -1)
			{
				_car.GetCrossRoadDirection(groups);
			}
			var next = groups[nextCrossroadDirection].group;
			nextCrossroadDirection = -1;
			path.RemoveRange(_groupIndex + 1, path.Count - _groupIndex - 1);
			path.Add(next);
			currentGroupOnPath++;
			return GetCurrentPoint();
		}

		public bool HasNextPoint()
		{
			return _pointIndex + 1 < CurrentGroup.points.Count;
		}

		public bool HasNextGroup()
		{
			return CurrentGroup.connections.Count > 0;
		}

		// Green, or no crossroad at the group's end: the car enters; red: it waits to be notified.
		public bool HasGreenLight()
		{
			var crossroad = CurrentGroup.crossroad;
			if (crossroad == null)
			{
				return true;
			}
			lastCrossing = crossroad;
			if (crossroad.IsGreen(CurrentGroup))
			{
				crossroad.Enter(_car);
				return true;
			}
			crossroad.Wait(_car, CurrentGroup);
			return false;
		}

		public List<GroupConnection> GetNextGroups()
		{
			return CurrentGroup.connections;
		}

		public int GetNextCrossroadDirection(List<GroupConnection> list)
		{
			nextCrossroadDirection = Random.Range(0, list.Count);
			return nextCrossroadDirection;
		}

		// The turn from this group's end into a group leaving by the given side.
		public Direction GetCrossroadDirection(int side)
		{
			var points = CurrentGroup.points;
			int heading = Mathf.RoundToInt(points[points.Count - 1].cachedGlobalRotation.y / 90f);
			int turn = ((side - heading) % 4 + 4) % 4;
			return turn == 1 ? Direction.Right : turn == 3 ? Direction.Left : Direction.None;
		}

		// The car reached the first point of a new group: it leaves the crossroad before it.
		public void RemoveFromCrossroad(TrafficCrossroad crossing)
		{
			_car.CarTurnDirection = Direction.None;
			if (crossing != null)
			{
				crossing.Remove(_car);
			}
			if (lastCrossing == crossing)
			{
				lastCrossing = null;
			}
		}

		public void NoticeRoadEnd()
		{
			TrafficManager.Instance.DisableVehicle(_car, false);
		}

		public void OnDisableVehicle()
		{
			if (lastCrossing != null)
			{
				lastCrossing.Remove(_car);
			}
			lastCrossing = null;
			nextCrossroadDirection = -1;
			path.Clear();
			currentGroupOnPath = 0;
		}
	}
}
