/*
 * Tracks whether the car body's renderer is on screen and, after a crash, despawns the parent car
 * once it has stayed out of view for invisibleTime seconds. The visibility flag is also read by
 * the car and its visual update. _saveTime makes the start time be taken once per out-of-view
 * stretch.
 */
using ParkingGame.Gameplay;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    public class TrafficCarBody : MonoBehaviour
    {
        public bool visible;
        public bool despawnAfterCrash = true;
        public float invisibleTime = 3f;

        private bool _saveTime = true;
        private float _invisibleStartTime = 1000f;
        private TrafficCarBehaviour _car;

        private void Awake()
        {
            _car = GetComponentInParent<TrafficCarBehaviour>();
        }

        private void OnBecameVisible()
        {
            visible = true;
            _saveTime = true;
        }

        private void OnBecameInvisible()
        {
            visible = false;
            // For example, a crashed car out of view from 20 s with invisibleTime 3 is disabled at
            // 23 s or later.
            if (_car.Crashed && despawnAfterCrash && _saveTime)
            {
                _saveTime = false;
                _invisibleStartTime = GameManager.Instance.ElapsedTime;
            }
        }

        private void Update()
        {
            // A car that crashes while already out of view starts its timer here.
            if (!visible)
            {
                OnBecameInvisible();
            }
            if (_car.Crashed && despawnAfterCrash && GameManager.Instance.ElapsedTime >= _invisibleStartTime + invisibleTime && !_saveTime)
            {
                TrafficManager.Instance.DisableVehicle(_car, true);
            }
        }
    }
}
