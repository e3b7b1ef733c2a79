/*
 * Mirrors a traffic car's physics state on its visuals: wheel meshes follow their wheel colliders,
 * and the indicator and stop lights reflect turn direction, braking, obstacles and crashes. Work
 * is skipped when the body is off screen, the car is not initialized, or the recorder is not
 * recording.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ParkingGame.Traffic_v2
{
    [RequireComponent(typeof(TrafficCarBehaviour))]
    public class TrafficCarVisualUpdate : MonoBehaviour
    {
        public GameObject leftLight;
        public GameObject rightLight;
        public GameObject stopLights;

        /// <summary>
        /// Must match the car's wheelColliders index for index.
        /// </summary>
        public List<Transform> wheelTransforms;

        public float maxVisualWheelAngle = 60f;

        private TrafficCarBehaviour _car;
        private TrafficCarBody _body;

        private Vector3 _tmpPos;
        private Quaternion _tmpRot;

        private float _currentBlinkTime = 0f;
        private float _blinkTime = 0.5f;
        private bool _blinkEnabled = true;
        private bool _crashBlinkEnabled = false;

        private void Awake()
        {
            _car = GetComponent<TrafficCarBehaviour>();
            _body = GetComponentInChildren<TrafficCarBody>();
        }

        private void Update()
        {
            if ((_body != null && !_body.visible) || !_car.Initialized)
            {
                return;
            }

            if (GameStateRecorder.Instance.State != GameStateRecorder.RecorderState.Recording)
            {
                return;
            }

            UpdateWheels();
            UpdateCarLights();
        }

        private void UpdateWheels()
        {
            for (int i = 0; i < _car.wheelColliders.Count; i++)
            {
                _car.wheelColliders[i].GetWorldPose(out _tmpPos, out _tmpRot);
                wheelTransforms[i].position = _tmpPos;
                wheelTransforms[i].rotation = _tmpRot;
            }
        }

        private void UpdateCarLights()
        {
            _currentBlinkTime += Time.deltaTime;
            if (_currentBlinkTime >= _blinkTime)
            {
                // Subtracting the period instead of zeroing keeps the blink rhythm steady.
                _currentBlinkTime -= _blinkTime;
                // Toggling every 0.5 s makes the indicator alternate while turning left or right;
                // any other direction or a crash forces it off. The crash blink toggles both side
                // lights together.
                _blinkEnabled = !_blinkEnabled && (_car.CarTurnDirection == Direction.Left || _car.CarTurnDirection == Direction.Right) && !_car.Crashed;
                _crashBlinkEnabled = !_crashBlinkEnabled && _car.Crashed;
            }
            if (stopLights != null)
            {
                // Stop lights show while the car still aims to move but is braking for a road end
                // or has an obstacle ahead.
                stopLights.SetActive((_car.TargetVelocity > 0 && _car.Braking) || (_car.ObstacleDetected && _car.TargetVelocity > 0));
            }
            if (leftLight != null)
            {
                leftLight.SetActive((_car.CarTurnDirection == Direction.Left && _blinkEnabled) || _crashBlinkEnabled);
            }
            if (rightLight != null)
            {
                rightLight.SetActive((_car.CarTurnDirection == Direction.Right && _blinkEnabled) || _crashBlinkEnabled);
            }
        }
    }
}
