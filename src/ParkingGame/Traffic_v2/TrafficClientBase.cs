/*
 * Holds the state shared by traffic participants: the cached transform and position, a turn
 * direction stored in the public dir field, crossroad and braking flags, and frontStopOffset, the
 * gap kept ahead when measuring stopping and look-ahead distances. Subclasses override Awake and
 * call it first.
 */
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    public class TrafficClientBase : MonoBehaviour
    {
        public Direction dir = Direction.Left;
        public float frontStopOffset = 7f;

        public Transform CarTransform
        { get; protected set; }
        public Vector3 CarPosition
        { get; set; }
        public Direction CarTurnDirection
        { get { return dir; } set { dir = value; } }
        public bool WaitingOnCrossroad { get; set; } // wait for green light
        public bool OnCrossroad { get; set; }
        public bool Braking { get; set; }

        protected virtual void Awake()
        {
            CarTransform = GetComponent<Transform>();
            CarPosition = CarTransform.position;
        }
    }
}
