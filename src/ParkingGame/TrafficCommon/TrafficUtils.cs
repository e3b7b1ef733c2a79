using UnityEngine;

namespace ParkingGame.TrafficCommon
{
	// Bezier curves from p0 to p1: quadratic with control c, cubic with c0 near p0 and c1 near p1.
	public static class TrafficUtils
	{
		public static Vector3 Bezier2(Vector3 p0, Vector3 p1, Vector3 c, float t)
		{
			float u = 1f - t;
			return p0 * (u * u) + c * (2f * u * t) + p1 * (t * t);
		}

		public static Vector3 Bezier3(Vector3 p0, Vector3 p1, Vector3 c0, Vector3 c1, float t)
		{
			float u = 1f - t;
			return p0 * (u * u * u) + c0 * (3f * u * u * t) + c1 * (3f * u * t * t) + p1 * (t * t * t);
		}
	}
}
