/*
 * Drives one AI traffic car along a route of traffic points supplied by a RouteWrapperBase. Update
 * projects the car onto the first route segments and walks ahead along lines and Bezier curves to
 * place a look-ahead point and a shorter steering point, extending the route from the wrapper and
 * starting to brake at road ends or red lights. FixedUpdate then sphere-casts toward the steering
 * point for obstacles, turns obstacle and road-end distances into a target speed and wheel
 * torques, and steers the front wheels. Init must run before either loop does any work, and
 * crossroad choices are stored so they can be replayed in order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using ParkingGame.Gameplay;
using ParkingGame.TrafficCommon;

namespace ParkingGame.Traffic_v2
{
	[SelectionBase]
    public class TrafficCarBehaviour : TrafficClientBase
    {
        /// <summary>
        /// Maps the remaining stopping distance to a speed; brakes are applied only while the car
        /// is faster than both its target speed and this curve's value.
        /// </summary>
        public AnimationCurve brakingCurve;
        /// <summary>
        /// Layers that count as obstacles for the sphere cast and as crashes on collision.
        /// </summary>
        public LayerMask crashLayer;
        /// <summary>
        /// Minimum (x) and maximum (y) of the random top speed picked once in Awake.
        /// </summary>
        public Vector2 maxVelocityRange = new Vector2(10f, 15f);
        /// <summary>
        /// Target speed used on a free road when the last route point's rotationToLastPoint is
        /// above 5.
        /// </summary>
        public float maxVelocityOnCurve = 5f;
        /// <summary>
        /// Applied to wheels 0 and 1 only, and only while the car is below its target speed.
        /// </summary>
        public float motorTorque = 600f;
        public float brakeTorque = 4000f;
        /// <summary>
        /// Multiplier on the car-to-path offset that is added to the look-ahead point when the car
        /// drifts more than 0.5 off the path.
        /// </summary>
        public float pathCorrection = 1f;
        /// <summary>
        /// Look-ahead distance reached at MaxVelocity; at standstill the look-ahead shrinks to
        /// frontStopOffset.
        /// </summary>
        public float maxLookPathDistance = 15f;
        /// <summary>
        /// Cap on the steering point's distance along the route; it also never exceeds
        /// LookAheadDistance.
        /// </summary>
        public float maxSteeringPathDistance = 6f;
        public float timeBetweenHorn = 5f;
        /// <summary>
        /// Indices 0 and 1 are driven and steered, and braking writes indices 0 to 3, so at least
        /// four entries are expected.
        /// </summary>
        public List<WheelCollider> wheelColliders;
		public TrafficVehicleType vehicleType;

        private float _targetSteeringAngle = 0f;

        /// <summary>
        /// Point along the route at most maxSteeringPathDistance ahead; steering aims at it and the
        /// obstacle sphere cast is directed toward it.
        /// </summary>
        private Vector3 _steeringPathPosition;

        private float _currentLookAheadDistance = 0f;
        /// <summary>
        /// Closest sampled route point to the car, with _distanceFromPath holding its distance.
        /// </summary>
        private Vector3 _pathPosition;
        private float _distanceFromPath;
        /// <summary>
        /// Position along the first two route segments as a parameter from 0 to 2: the integer part
        /// picks the segment and the fraction is that segment's parameter.
        /// </summary>
        private float _pathPositionDelta;

        /// <summary>
        /// ElapsedTime of the last horn.
        /// </summary>
        private float _lastHornTime;

        /// <summary>
        /// The sphere cast runs when this counter is a multiple of _framesPerRaycast.
        /// </summary>
        private int _framesCount = 0;
        private Collider[] _colliders;

        /// <summary>
        /// Seconds a stopped car at a dead end waits before reporting the road end; Init sets it to
        /// 1.
        /// </summary>
        private float _timeToNoticeEnd;

        /// <summary>
        /// Last route point when braking began; the stopping distance is measured to it.
        /// </summary>
        private Vector3 _roadEndPos;

        /// <summary>
        /// Crossroad choices in the order they were made; LastDecisionIndex points at the next one
        /// to use.
        /// </summary>
        private List<int> _decisionsOnCrossRoad = new List<int>();

        /// <summary>
        /// When set by Init, the car stays idle until Triggered becomes true.
        /// </summary>
        public bool TriggeredStart
        { get; set; }

        public bool Triggered
        { get; set; }

        public bool Crashed
        { get; set; }

        public bool Initialized
        { get; set; }

        /// <summary>
        /// Whether the wheel brakes were applied in the last FixedUpdate, distinct from the
        /// inherited Braking flag, which means stopping for a road end or light.
        /// </summary>
        public bool braking;

        public int LastDecisionIndex
        { get; set; }

        public RouteWrapperBase RouteWrapper
        { get; private set; }

        /// <summary>
        /// Points currently followed: route[0] is the point behind the car, and later points are
        /// appended from RouteWrapper as the look-ahead walk needs them.
        /// </summary>
        public List<TrafficPointData> route = new List<TrafficPointData>();

        /// <summary>
        /// Parameter step for sampling lines and curves, giving 20 samples per segment.
        /// </summary>
        private float _calculationStep = 0.05f;

        /// <summary>
        /// While nothing is detected, obstacle checks run every third frame.
        /// </summary>
        private int _framesPerRaycast = 3;
        /// <summary>
        /// Radius of the obstacle sphere cast.
        /// </summary>
        private float _sphereSize = 1.5f;
        /// <summary>
        /// An obstacle with a rigidbody is followed at its own speed only while more than this
        /// remains after frontStopOffset; closer than that the target speed is zero.
        /// </summary>
        private float _startMoveDistance = 3f;

        public float MaxVelocity
        { get; private set; }
        public float TargetVelocity
        { get; set; }
        public float CurrentVelocity
        { get; set; }
        public float CurrentSteeringAngle
        { get; private set; }
        public float LookAheadDistance
        { get; private set; }
        public Vector3 LookAheadPosition
        { get; private set; }
		public TrafficCarBody CarBody
        { get; private set; }
        public Rigidbody CarRigidbody
        { get; private set; }
        /// <summary>
        /// Added once to the rigidbody's centre of mass in Awake.
        /// </summary>
        public Vector3 centerOfMassOffset = new Vector3(0f, 0f, 1f);
        public AudioSource HornAudioSource
        { get; private set; }

        public Vector3 ObstaclePosition
        { get; set; }
        public Rigidbody ObstacleRigidbody
        { get; set; }
        public bool ObstacleDetected
        { get; set; }

        /// <summary>
        /// Velocity state that SmoothDamp keeps between calls for the steering angle.
        /// </summary>
        private float _smoothAngle;

        #region Unity
        protected override void Awake()
        {
            base.Awake();
            CarBody = GetComponentInChildren<TrafficCarBody>();
            CarRigidbody = GetComponent<Rigidbody>();
            CarRigidbody.centerOfMass += centerOfMassOffset;
            HornAudioSource = GetComponent<AudioSource>();
            if (HornAudioSource != null)
            {
                HornAudioSource.clip = TrafficManager.Instance.GetRandomCarHornAudio();
            }
            // A random start offset spreads the every-third-frame sphere casts of many cars over
            // different frames.
            _framesCount = Random.Range(0, _framesPerRaycast);
            MaxVelocity = Random.Range(maxVelocityRange.x, maxVelocityRange.y);
            // The car's own box colliders, switched off during the sphere cast so it cannot hit
            // itself.
            _colliders = GetComponentsInChildren<BoxCollider>();
            // Starting one interval in the past lets the horn sound as soon as ElapsedTime is
            // above zero.
            _lastHornTime = -1f * timeBetweenHorn;
        }

        private void Update()
        {
            // No work before Init, while waiting for a trigger, while the recorder rewinds, or
            // before the game starts, except during the end-game animation.
            if (!Initialized || (TriggeredStart && !Triggered) || GameStateRecorder.Instance.State == GameStateRecorder.RecorderState.Rewinding || (!GameManager.Instance.IsGameStarted && GameManager.Instance.GameState != GameState.EndGameAnimation))
            {
                return;
            }
            // Update reads the transform, while FixedUpdate reads the rigidbody position.
            CarPosition = CarTransform.position;
            if (!Crashed)
            {
                // обновление позиции на дороге
                CalculateAheadPoint();
                // The steering point is measured from the path position that CalculateAheadPoint
                // just computed, so this order matters.
                GetSteeringPoint();
            }
        }

        private void FixedUpdate()
        {
            // расчет препятсвий и скоростей
            if (!Initialized || (TriggeredStart && !Triggered) || GameStateRecorder.Instance.State == GameStateRecorder.RecorderState.Rewinding || (!GameManager.Instance.IsGameStarted && GameManager.Instance.GameState != GameState.EndGameAnimation))
            {
                return;
            }
            CarPosition = CarRigidbody.position;

            // проверка препятсвий
            DetectObstacles();

            // расчет скорости авто
            CurrentVelocity = CarRigidbody.velocity.magnitude;
            // CurrentVelocity is read first because the torque choice in CalculateVelocity
            // compares it with the target.
            CalculateVelocity();

            if (!Crashed)
            {
                // расчет угла руля
                CalculateTargetSteeringAngle();
            }

        }

        private void OnCollisionEnter(Collision collision)
        {
            // Tests the collider's layer bit against the mask; for example, layer 8 is bit 256.
            if ((crashLayer.value & (1 << collision.collider.gameObject.layer)) != 0)
            {
                Crashed = true;
                // Raised from the 0.1 that Init sets, so a crashed car slows down.
                CarRigidbody.drag = 0.5f;

                Debug.Log("Traffic car has crash", this);
            }
        }
        #endregion

        #region Detect Obstacles
        private void DetectObstacles()
        {
            // Skipped when crashed, so the obstacle data from before the crash stays as it was.
            if (_framesCount % _framesPerRaycast == 0 && !Crashed && Initialized)
            {
                for (int i = 0; i < _colliders.Length; i++)
                {
                    _colliders[i].enabled = false;
                }
                // проверка расстояния до препятсвия и наличия препятсвия
                float rayDistance = LookAheadDistance;
                bool detectObstacles = false;
                // Starts 2 units ahead of the pivot and 1 up, and aims at the steering point
                // raised by the same 1 unit, so the cast follows the route into curves.
                var rayStartPosition = CarPosition + CarTransform.forward * 2f + CarTransform.up;
                var rayDirection = (_steeringPathPosition + CarTransform.up - rayStartPosition).normalized;
                var hits = Physics.SphereCastAll(rayStartPosition, _sphereSize, rayDirection, rayDistance, crashLayer, QueryTriggerInteraction.Ignore);
                if (hits.Length > 0)
                {
                    // Keeps the nearest hit; its rigidbody is null when the hit collider has none.
                    float minDistance = 100f;
                    for (int i = 0; i < hits.Length; i++)
                    {
                        if (hits[i].distance < minDistance)
                        {
                            ObstacleRigidbody = hits[i].rigidbody;
                            ObstaclePosition = hits[i].point;
                            minDistance = hits[i].distance;
                            ObstacleDetected = true;
                            detectObstacles = true;
                        }
                    }
                }
                // When nothing is hit the counter advances; while an obstacle is seen it does not,
                // so the check repeats every frame until the way is clear.
                if (!detectObstacles)
                {
                    ObstacleRigidbody = null;
                    ObstacleDetected = false;
                    _framesCount++;
                }

                for (int i = 0; i < _colliders.Length; i++)
                {
                    _colliders[i].enabled = true;
                }
            }
            else
            {
                _framesCount++;
            }
        }
        #endregion

        #region Cache Methods 
        /// <summary>
        /// Resets the car to the wrapper's current point with cleared crossroad, crash and braking
        /// state. With no RouteWrapperBase it returns before setting Initialized, so Update and
        /// FixedUpdate stay idle. The route is reseeded with one point, and CalculateAheadPoint
        /// fills it before Initialized is set.
        /// </summary>
        public void Init(bool triggered)
        {
            RouteWrapper = GetComponent<RouteWrapperBase>();
            if (RouteWrapper == null)
            {
                return;
            }
            RouteWrapper.lastCrossing = null;
            TriggeredStart = triggered;
            triggered = false;
            Braking = false;
            CurrentSteeringAngle = 0f;
            TargetVelocity = 0f;
            _decisionsOnCrossRoad.Clear();
            for (int i = _decisionsOnCrossRoad.Count - 1; i >= LastDecisionIndex; i--)
            {
                _decisionsOnCrossRoad.RemoveAt(i);
            }
            _timeToNoticeEnd = 1f;
            WaitingOnCrossroad = false;
            OnCrossroad = false;
            Crashed = false;
            CarTurnDirection = Direction.None;
            _pathPositionDelta = 0f;
            if (TriggeredStart)
            {
                RouteWrapper.SetTriggeredStartEvent();
            }
            // The group index is reset before GetCurrentPoint is read for position and rotation.
            RouteWrapper.currentGroupOnPath = 0;
            CarTransform.position = CarPosition = RouteWrapper.GetCurrentPoint().cachedGlobalPosition;
            CarTransform.eulerAngles = RouteWrapper.GetCurrentPoint().cachedGlobalRotation;
            CarRigidbody.drag = 0.1f;
            // Puts the rigidbody to sleep right after it is moved to the start point.
            CarRigidbody.Sleep();
            route.Clear();
            route.Add(RouteWrapper.GetCurrentPoint());
            CalculateAheadPoint();
            ObstacleDetected = false;
            Initialized = true;
        }

        /// <summary>
        /// Clearing Initialized stops Update, FixedUpdate and the visual update until the next
        /// Init.
        /// </summary>
        public void DisableCar()
        {
            Initialized = false;
            Crashed = false;
            RouteWrapper.OnDisableVehicle();
            WaitingOnCrossroad = false;
            OnCrossroad = false;
        }

        /// <summary>
        /// After a rewind the transform has moved, so the old curve parameter is dropped and the
        /// projection restarts from the start of the first segment.
        /// </summary>
        public void InitAfterTimeRewind()
        {
            CarPosition = CarTransform.position;
            _pathPositionDelta = 0f;
            if (Initialized)
            {
                CalculateAheadPoint();
            }
        }

        /// <summary>
        /// Samples route[0]→route[1] from the previous parameter up to 1, and route[1]→route[2]
        /// from 1 to 2, keeping the sample closest to the car. Starting from the previous parameter
        /// keeps the projection from moving backward. The scan of the second segment stops at its
        /// first sample past 1 that beats the best distance so far.
        /// </summary>
        private void CalculatePositionOnPath()
        {
            _pathPosition = route[0].cachedGlobalPosition;
            _distanceFromPath = Vector3.Distance(CarPosition, _pathPosition);

            float startCheckValue = _pathPositionDelta;
            for (int i = 0; i < 2; i++)
            {
                if (route.Count > i + 1)
                {
                    if (i > 0)
                    {
                        startCheckValue = i;
                    }
                    for (float value = startCheckValue; value <= i + 1f; value += _calculationStep)
                    {
                        Vector3 tmpPoint = Vector3.zero;
                        // The end point's transitionType sets the shape of the segment leading to
                        // it; Bezier2 takes curvePoint1 as is, while Bezier3 adds curvePoint2 to
                        // the start and curvePoint1 to the end.
                        switch (route[i + 1].transitionType)
                        {
                            case TransitionType.Line:
                                tmpPoint = Vector3.Lerp(route[i].cachedGlobalPosition, route[i + 1].cachedGlobalPosition, value - i);
                                break;
                            case TransitionType.CurveBezier2:
                                tmpPoint = TrafficUtils.Bezier2(route[i].cachedGlobalPosition, route[i + 1].cachedGlobalPosition, route[i + 1].curvePoint1, value - i);
                                break;
                            case TransitionType.CurveBezier3:
                                tmpPoint = TrafficUtils.Bezier3(route[i].cachedGlobalPosition,
                                                                route[i + 1].cachedGlobalPosition,
                                                                route[i].cachedGlobalPosition + route[i + 1].curvePoint2,
                                                                route[i + 1].cachedGlobalPosition + route[i + 1].curvePoint1, value - i);
                                break;
                            default:
                                break;
                        }
                        float dist = Vector3.Distance(CarPosition, tmpPoint);
                        if (dist < _distanceFromPath)
                        {
                            _distanceFromPath = dist;
                            _pathPosition = tmpPoint;
                            _pathPositionDelta = value;
                            if (value > 1f)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            // Once the car is 0.95 or further along, for example 1.2 and already on the second
            // segment, the passed point is dropped and the parameter restarts at 0. Three points
            // are required, so at least two remain. If the next point opens a new group, the car
            // is first removed from that crossing.
            if (_pathPositionDelta >= 1f - _calculationStep && route.Count >= 3)
            {
                if (route[1].newGroup)
                {
                    RouteWrapper.RemoveFromCrossroad(route[1].crossing);
                }
                route.RemoveAt(0);
                _pathPositionDelta = 0f;
            }

            // A stopped, braking car with nothing left on its route counts _timeToNoticeEnd down
            // in frame time, then reports the road end once its body is out of view or it has no
            // body.
            if (TargetVelocity < 0.1f && Braking && !RouteWrapper.HasNextPoint() && !RouteWrapper.HasNextGroup())
            {
                if (_timeToNoticeEnd <= 0f && (CarBody == null || !CarBody.visible))
                {
                    RouteWrapper.NoticeRoadEnd();
                }
                else
                {
                    _timeToNoticeEnd -= Time.deltaTime;
                }
            }
        }

        /// <summary>
        /// Picks which outgoing group to take at the next crossroad and sets CarTurnDirection from
        /// it. Does nothing once a direction is chosen (not -1) or when there are no options.
        /// </summary>
        public void GetCrossRoadDirection(List<GroupConnection> list)   // функция выбора Crossroad, по которым будет идти машина
        {
            if (RouteWrapper.nextCrossroadDirection != -1 || list == null || list.Count == 0)
            {
                return;
            }
            // Past the end of the stored list, a new choice is asked from the wrapper and
            // recorded. Otherwise the stored choice at LastDecisionIndex is reused, so lowering
            // LastDecisionIndex replays earlier choices in the same order.
            if (_decisionsOnCrossRoad.Count <= LastDecisionIndex)
            {
                _decisionsOnCrossRoad.Add(RouteWrapper.GetNextCrossroadDirection(list));
                LastDecisionIndex = _decisionsOnCrossRoad.Count;
            }
            else
            {
                RouteWrapper.nextCrossroadDirection = _decisionsOnCrossRoad[LastDecisionIndex];
                LastDecisionIndex++;
            }

            // An index still at -1 or beyond the list falls back to the first option; for example,
            // a stored 2 with only two options becomes 0.
            if (list.Count <= RouteWrapper.nextCrossroadDirection || RouteWrapper.nextCrossroadDirection == -1)
            {
                if (list.Count == 0)
                {
                    return;
                }
                RouteWrapper.nextCrossroadDirection = 0;
            }
            CarTurnDirection = RouteWrapper.GetCrossroadDirection(list[RouteWrapper.nextCrossroadDirection].group.outgoingSide);
        }

        private void CalculateAheadPoint()
        {
            if (route.Count == 0)
            {
                Debug.LogWarning("TRAFFIC: EMPTY ROAD", this);
                return;
            }
            CalculatePositionOnPath();
            // With frontStopOffset 7 and maxLookPathDistance 15, a car at half its MaxVelocity
            // looks 11 ahead; Lerp clamps, so above MaxVelocity the distance stays at 15.
            LookAheadDistance = Mathf.Lerp(frontStopOffset, maxLookPathDistance, CurrentVelocity / MaxVelocity); // расчет длины точки, куда машина должна смотреть
            _currentLookAheadDistance = 0f;
            float distanceBetweenPoints = 0f;
            int index = 0;
            bool inDistance = true;
            // цикл, расставляющий машине возможные точки, куда она должна ехать, инбаче - точку отстаски, куда смотрит
            while (_currentLookAheadDistance < LookAheadDistance && inDistance)
            {
                // если машина доехала до конца перекрестка или едет по линии, то добавить на нее новый перекресток
                if (route.Count == index + 1) // is road end
                {
                    // The route is extended only when the walk reaches its last point.
                    if (RouteWrapper.HasNextPoint())
                    {
                        route.Add(RouteWrapper.GetNextPoint());
                    }
                    else
                    {
                        // At the end of a group, the next group is entered only with a green light
                        // and no active braking. Otherwise braking starts with _roadEndPos at the
                        // last point, the next group's direction and first point are still added,
                        // and the walk stops.
                        if (!Braking && RouteWrapper.HasNextGroup() && RouteWrapper.HasGreenLight())
                        {
                            route.Add(RouteWrapper.GetNextPoint());
                        }
                        else
                        {
                            if (!Braking)
                            {
                                Braking = true;
                                _roadEndPos = route[route.Count - 1].cachedGlobalPosition;
                                if (RouteWrapper.HasNextGroup())
                                {
                                    GetCrossRoadDirection(RouteWrapper.GetNextGroups());
                                    route.Add(RouteWrapper.GetNextPoint());
                                }
                            }
                            break;
                        }
                    }
                }
                // The first segment is measured from the car's projection, not from route[0].
                Vector3 prevPoint = (index == 0 ? _pathPosition : route[index].cachedGlobalPosition);
                // узнать, какую точку добавить на путь машине
                if (route.Count > 1)
                {
                    if (route[index + 1].transitionType == TransitionType.Line)
                    {
                        distanceBetweenPoints = Vector3.Distance(prevPoint, route[index + 1].cachedGlobalPosition);
                        if (_currentLookAheadDistance + distanceBetweenPoints <= LookAheadDistance)
                        {
                            _currentLookAheadDistance += distanceBetweenPoints;
                            LookAheadPosition = route[index + 1].cachedGlobalPosition;
                            index++;
                        }
                        else
                        {
                            float percent = 1f - (_currentLookAheadDistance + distanceBetweenPoints - LookAheadDistance) / distanceBetweenPoints;
                            LookAheadPosition = Vector3.Lerp(prevPoint, route[index + 1].cachedGlobalPosition, percent);
                            _currentLookAheadDistance += percent * distanceBetweenPoints;
                            inDistance = false;
                        }
                    }
                    else
                    {
                        Vector3 tmp1;
                        Vector3 tmp2;
                        // A curve is measured by summing chord lengths between samples 0.05 apart,
                        // starting from the car's parameter on the first segment.
                        if (route[index + 1].transitionType == TransitionType.CurveBezier2)
                        {
                            tmp1 = TrafficUtils.Bezier2(route[index].cachedGlobalPosition,
                                                                route[index + 1].cachedGlobalPosition,
                                                                route[index + 1].curvePoint1,
                                                                index == 0 ? _pathPositionDelta : 0);
                        }
                        else
                        {
                            tmp1 = TrafficUtils.Bezier3(route[index].cachedGlobalPosition,
                                                        route[index + 1].cachedGlobalPosition,
                                                        route[index].cachedGlobalPosition + route[index + 1].curvePoint2,
                                                        route[index + 1].cachedGlobalPosition + route[index + 1].curvePoint1,
                                                        index == 0 ? _pathPositionDelta : 0);
                        }
                        for (float delta = index == 0 ? _pathPositionDelta : 0; delta < 1f; delta += _calculationStep)
                        {
                            if (route[index + 1].transitionType == TransitionType.CurveBezier2)
                            {
                                tmp2 = TrafficUtils.Bezier2(route[index].cachedGlobalPosition,
                                                                    route[index + 1].cachedGlobalPosition,
                                                                    route[index + 1].curvePoint1, delta + _calculationStep);
                            }
                            else
                            {
                                tmp2 = TrafficUtils.Bezier3(route[index].cachedGlobalPosition,
                                                                    route[index + 1].cachedGlobalPosition,
                                                                    route[index].cachedGlobalPosition + route[index + 1].curvePoint2,
                                                                    route[index + 1].cachedGlobalPosition + route[index + 1].curvePoint1, delta + _calculationStep);
                            }

                            distanceBetweenPoints = Vector3.Distance(tmp1, tmp2);
                            _currentLookAheadDistance += distanceBetweenPoints;
                            LookAheadPosition = tmp2;
                            tmp1 = tmp2;
                            if (_currentLookAheadDistance >= LookAheadDistance)
                            {
                                inDistance = false;
                                break;
                            }
                        }
                        // index advances even when the walk stopped inside the curve; inDistance
                        // then ends the loop.
                        index++;
                    }
                }
                else
                {
                    LookAheadPosition = route[index].cachedGlobalPosition;
                    _currentLookAheadDistance = Vector3.Distance(LookAheadPosition, CarPosition);
                }
            }

            // обновление текущей точки отстаски
            var pathOffset = _pathPosition - CarPosition;
            // With the defaults the threshold is (15 - 7) / 2 = 4; a car more than 0.5 off the
            // path gets its look-ahead point shifted by pathCorrection times that offset, back
            // toward the path.
            if (pathOffset.magnitude > 0.5f && _currentLookAheadDistance > (maxLookPathDistance - frontStopOffset) / 2f)
            {
                LookAheadPosition += pathCorrection * pathOffset;
            }
        }

        /// <summary>
        /// Performs the same walk as CalculateAheadPoint, but only up to the steering distance and
        /// only over existing route points, so it never extends the route. With a single route
        /// point the loop does not run and the previous steering point is kept.
        /// </summary>
        private void GetSteeringPoint()
        {
            float distanceBetweenPoints = 0f;
            float currentDistance = 0;
            float distance = Mathf.Min(maxSteeringPathDistance, LookAheadDistance);
            bool inDistance = true;
            for (int index = 0; index < route.Count - 1 && inDistance; index++)
            {
                Vector3 prevPoint = (index == 0 ? _pathPosition : route[index].cachedGlobalPosition);
                if (route[index + 1].transitionType == TransitionType.Line)
                {
                    distanceBetweenPoints = Vector3.Distance(prevPoint, route[index + 1].cachedGlobalPosition);
                    if (currentDistance + distanceBetweenPoints <= distance)
                    {
                        currentDistance += distanceBetweenPoints;
                        _steeringPathPosition = route[index + 1].cachedGlobalPosition;
                    }
                    else
                    {
                        // Same partial-line interpolation as in CalculateAheadPoint, with the
                        // steering distance as target.
                        float percent = 1f - (currentDistance + distanceBetweenPoints - distance) / distanceBetweenPoints;
                        _steeringPathPosition = Vector3.Lerp(prevPoint, route[index + 1].cachedGlobalPosition, percent);
                        currentDistance += percent * distanceBetweenPoints;
                        break;
                    }
                }
                else
                {
                    Vector3 tmp1;
                    Vector3 tmp2;
                    if (route[index + 1].transitionType == TransitionType.CurveBezier2)
                    {
                        tmp1 = TrafficUtils.Bezier2(route[index].cachedGlobalPosition,
                                                            route[index + 1].cachedGlobalPosition,
                                                            route[index + 1].curvePoint1,
                                                            index == 0 ? _pathPositionDelta : 0);
                    }
                    else
                    {
                        tmp1 = TrafficUtils.Bezier3(route[index].cachedGlobalPosition,
                                                    route[index + 1].cachedGlobalPosition,
                                                    route[index].cachedGlobalPosition + route[index + 1].curvePoint2,
                                                    route[index + 1].cachedGlobalPosition + route[index + 1].curvePoint1,
                                                    index == 0 ? _pathPositionDelta : 0);
                    }

                    for (float delta = index == 0 ? _pathPositionDelta : 0; delta < 1f; delta += _calculationStep)
                    {
                        if (route[index + 1].transitionType == TransitionType.CurveBezier2)
                        {
                            tmp2 = TrafficUtils.Bezier2(route[index].cachedGlobalPosition,
                                                                route[index + 1].cachedGlobalPosition,
                                                                route[index + 1].curvePoint1, delta + _calculationStep);
                        }
                        else
                        {
                            tmp2 = TrafficUtils.Bezier3(route[index].cachedGlobalPosition,
                                                                route[index + 1].cachedGlobalPosition,
                                                                route[index].cachedGlobalPosition + route[index + 1].curvePoint2,
                                                                route[index + 1].cachedGlobalPosition + route[index + 1].curvePoint1, delta + _calculationStep);
                        }

                        distanceBetweenPoints = Vector3.Distance(tmp1, tmp2);
                        currentDistance += distanceBetweenPoints;
                        _steeringPathPosition = tmp2;
                        tmp1 = tmp2;
                        if (currentDistance >= distance)
                        {
                            inDistance = false;
                            break;
                        }
                    }
                }
            }
        }
        #endregion

        #region Calculate Parameters
        private void CalculateVelocity()
        {
            // 100 stands for nothing ahead; it is cut to the obstacle distance and, while Braking,
            // to the road-end distance, each minus frontStopOffset.
            float distance = 100f;

            bool stop = false;

            if (Crashed)
            {
                TargetVelocity = 0f;

                wheelColliders[3].brakeTorque = wheelColliders[2].brakeTorque = wheelColliders[1].brakeTorque = wheelColliders[0].brakeTorque = 0f;
            }
            else   // если машина не столкнулась с препятствием
            {
                if (ObstacleDetected)
                {
                    distance = Vector3.Distance(CarPosition, ObstaclePosition) - frontStopOffset;
                }
                if (Braking)
                {
                    distance = Mathf.Min(distance, Vector3.Distance(CarPosition, _roadEndPos) - frontStopOffset);
                }

                // An obstacle 12 away gives 12 - 7 = 5, which is below a LookAheadDistance of 11.
                // If the obstacle has a rigidbody and more than 3 remain, the car matches its
                // speed; otherwise the target is 0.
                if (distance < LookAheadDistance)
                {
                    TargetVelocity = ObstacleRigidbody != null && distance > _startMoveDistance ? ObstacleRigidbody.velocity.magnitude : 0f;
                }
                else
                {
                    // On a free road, a last route point with rotationToLastPoint above 5 limits
                    // the speed to maxVelocityOnCurve.
                    TargetVelocity = route[route.Count - 1].rotationToLastPoint > 5f ? maxVelocityOnCurve : MaxVelocity;
                }
            }


            // Honks only at the player's vehicle when it blocks within 2.5 after the offset and
            // its heading differs by more than about 46 degrees (dot below 0.7). The car must not
            // be stopping for a road end, and timeBetweenHorn must have passed.
            if (!Braking && !Crashed && ObstacleDetected && HornAudioSource != null && !HornAudioSource.isPlaying && ObstacleRigidbody != null && GameManager.Instance.Vehicle.Rigidbody == ObstacleRigidbody && distance < 2.5f && Vector3.Dot(CarTransform.forward, GameManager.Instance.Vehicle.transform.forward) < 0.7f && _lastHornTime + timeBetweenHorn < GameManager.Instance.ElapsedTime)
            {
                _lastHornTime = GameManager.Instance.ElapsedTime;
                HornAudioSource.Play();
            }

            wheelColliders[1].motorTorque = wheelColliders[0].motorTorque = CurrentVelocity < TargetVelocity 
                                                                         && !stop ? motorTorque : 0f;

            // All four wheels brake when the car is faster than the target and faster than
            // brakingCurve allows for the remaining distance; below the curve it coasts. For
            // example, if the curve gives 8 at distance 20, a car at 6 with target 0 coasts.
            wheelColliders[3].brakeTorque = wheelColliders[2].brakeTorque = wheelColliders[1].brakeTorque = wheelColliders[0].brakeTorque 
                                          = CurrentVelocity > TargetVelocity 
                                         && CurrentVelocity > brakingCurve.Evaluate(distance) 
                                         || stop ? brakeTorque : 0f;
            braking = CurrentVelocity > TargetVelocity 
                   && CurrentVelocity > brakingCurve.Evaluate(distance) 
                   || stop;
            if (stop)
            {
                CarRigidbody.velocity = Vector3.zero;
            }

        }

        /// <summary>
        /// Vector3.Angle is unsigned, so the sign of the cross product's y makes targets to the
        /// right positive, the direction in which a positive steerAngle turns. For example, forward
        /// (0,0,1) and target (1,0,1) give cross y = 1, so +45. The wheel angle is eased toward it
        /// over about 0.15 s.
        /// </summary>
        private void CalculateTargetSteeringAngle()
        {
            var localTarget = _steeringPathPosition - CarPosition;
            var forward = CarTransform.forward;
            _targetSteeringAngle = Vector3.Angle(forward, localTarget) * Mathf.Sign(Vector3.Cross(forward, localTarget).y);
            CurrentSteeringAngle = Mathf.SmoothDamp(CurrentSteeringAngle, _targetSteeringAngle, ref _smoothAngle, 0.15f);
            if (wheelColliders.Count >= 4)
            {
                wheelColliders[1].steerAngle = wheelColliders[0].steerAngle = CurrentSteeringAngle;
            }
        }

        /// <summary>
        /// Clearing Braking lets the next CalculateAheadPoint append points from the next group.
        /// </summary>
        public void NotifyIsGreenLight()
        {
            Braking = false;
        }
        #endregion
    }
}
