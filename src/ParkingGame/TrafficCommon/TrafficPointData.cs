using System;
using UnityEngine;

namespace ParkingGame.TrafficCommon
{
	// How a car gets from the previous route point to this one.
	public enum TransitionType
	{
		Line,
		CurveBezier2,
		CurveBezier3
	}

	// One route point of a road group. The segment into it is a line, a quadratic Bezier with
	// curvePoint1 as its world control point, or a cubic Bezier whose controls are offsets:
	// curvePoint2 from the previous point, curvePoint1 from this one.
	[Serializable]
	public class TrafficPointData
	{
		public Vector3 position;
		public TransitionType transitionType;
		public Vector3 curvePoint1;
		public Vector3 curvePoint2;

		// Set by the group: world pose, turn from the previous point (degrees), first point of the group
		// and the crossroad before it.
		public Vector3 cachedGlobalPosition;
		public Vector3 cachedGlobalRotation;
		public float rotationToLastPoint;
		public bool newGroup;
		public TrafficCrossroad crossing;
	}
}
