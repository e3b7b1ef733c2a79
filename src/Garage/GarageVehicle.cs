/*
 * Slides one garage vehicle between a hidden and a shown local position, turning its wheels as it
 * goes, and when showing also moves the garage camera to the vehicle's anchor. Awake builds both
 * positions from the serialized X and Z values, parks the vehicle hidden, measures its largest
 * mesh extent and caches the wheel rotations. Show and Hide stop any running animation coroutine,
 * set targetPosition and start the matching coroutine by name. The colour lives in the shared
 * serializable parameters, and writing CurrentColorID pushes it onto both bodywork materials.
 */
using System.Collections;
using UnityEngine;
namespace Garage
{
	public class GarageVehicle : MonoBehaviour
	{
		public VehicleType vehicleType;
		public Material bodyworkGarage;
		public Material bodyworkGameplay;
		
		public float cameraZPos;
		
		public Color defaultColor;
		
		public GameObject CameraPosition;

		public Transform cameraTrans;
		public Transform cameraAnchor;

		public Transform[] wheels;
		public Quaternion[] startRotations;
		public Quaternion[] shownRotations;
		public Quaternion[] tempRotations;
		/// <summary>
		/// Signs the 170 degree X turn added to each wheel's shown rotation, so 1 and -1 spin the
		/// wheels in opposite directions.
		/// </summary>
		public int wheelsAnimDir = 1; 
		
		public float carHiddenZ;
		public float carShownZ;
		
		public float carHiddenX;
		public float carShowX;
		
		public float MaxWidth
		{
			get;
			private set;
		}
		
		private Vector3 hiddenPosition;
		private Vector3 shownPosition;
		private Vector3 startPosition;
		private Vector3 targetPosition;
		
		public GarageVehicleSerializableParameters serializableParameters;
		
		/// <summary>
		/// Reads 0 when no parameters are attached, and setting does nothing then. ID 0 means
		/// defaultColor and any other ID is looked up in GarageColorsList; each material is tinted
		/// only if it is assigned.
		/// </summary>
		public int CurrentColorID
		{
			get	
			{ 
				if(serializableParameters!=null)
					return serializableParameters.currentColorID;
				else
					return 0;
			}
			set
			{ 
				if(serializableParameters!=null)
				{
					serializableParameters.currentColorID = value;
					if(serializableParameters.currentColorID==0)
					{
						if(bodyworkGarage)
							bodyworkGarage.color = defaultColor;
						if(bodyworkGameplay)
							bodyworkGameplay.color = defaultColor;
					}
					else
					{
						if(bodyworkGarage)
							bodyworkGarage.color = GarageColorsList.Instance.GetColor(serializableParameters.currentColorID);
						if(bodyworkGameplay)
							bodyworkGameplay.color = GarageColorsList.Instance.GetColor(serializableParameters.currentColorID);
					}
				}
			}
		}
		
		void Awake()
		{
			// Both poses keep the current y, so only X and Z are animated.
			shownPosition = new Vector3(carShowX, transform.localPosition.y, carShownZ);
			hiddenPosition = new Vector3(carHiddenX, transform.localPosition.y, carHiddenZ);
			transform.localPosition = hiddenPosition;
			// startPosition stays the hidden pose; ChangePosition falls back to it when there is
			// no camera anchor.
			startPosition = transform.localPosition;
			CalculateMaxWidth();
			
			// An object named GarageCamera must exist in the scene, because its transform is read
			// on the next line.
			CameraPosition = GameObject.Find("GarageCamera");
			cameraTrans = CameraPosition.transform;
			
			startRotations = new Quaternion[wheels.Length];
			shownRotations = new Quaternion[wheels.Length];
			tempRotations = new Quaternion[wheels.Length];

			for(int i=0; i<startRotations.Length; i++)
			{
				startRotations[i] = wheels[i].localRotation;
				// For example, a wheel at X 10 degrees with wheelsAnimDir 1 gets a shown rotation
				// of X 180.
				shownRotations[i] = Quaternion.Euler(wheels[i].localRotation.eulerAngles+ new Vector3(170*wheelsAnimDir,0,0));
			}
		}

		void Start ()
		{

			
		}
		
		IEnumerator ShowAnim()  
		{
			yield return new WaitForEndOfFrame();  
			float animProgress = 0;
			var startPos = transform.localPosition;

			// The camera is moved in world space toward cameraAnchor, so cameraAnchor must be set
			// whenever ShowAnim runs.
			var startCamRot = cameraTrans.rotation;
			var startCamPos = cameraTrans.position;

			for(int i=0; i<wheels.Length; i++)
			{
				tempRotations[i] = wheels[i].localRotation;
			}

			while (animProgress<1F)
			{
				// The sine term is 0 at the start, peaks halfway and falls again, giving an ease
				// in and out; the 0.001 keeps progress moving away from 0, and (1 - p/2) slows the
				// later half. With fixedDeltaTime 0.02 at p = 0.5 the step is (0.05 + 0.001) *
				// 0.75, about 0.038.
				var delta = (Time.fixedDeltaTime*2.5F * Mathf.Sin(animProgress * Mathf.PI) + 0.001F)*(1-animProgress/2); 
				animProgress+=delta;
				// The last step can push progress past 1, but Lerp clamps t, so the pose never
				// overshoots.
				transform.localPosition = Vector3.Lerp(startPos, targetPosition, animProgress);

				cameraTrans.position = Vector3.Lerp(startCamPos, cameraAnchor.position, animProgress);
				cameraTrans.rotation = Quaternion.Lerp(startCamRot, cameraAnchor.rotation, animProgress);

				for(int i=0; i<wheels.Length; i++)
				{
					wheels[i].localRotation = Quaternion.Lerp(tempRotations[i], shownRotations[i], animProgress);
				}


				yield return null;
			}
			// Snaps exactly onto the target once the loop ends.
			transform.localPosition = targetPosition;
			
			
			
			yield return null;
		}
		
		IEnumerator HideAnim()  
		{
			
			float animProgress = 0;
			var startPos = transform.localPosition;

			for(int i=0; i<wheels.Length; i++)
			{
				tempRotations[i] = wheels[i].localRotation;
			}

			while (animProgress<1F)
			{
				// Uses the same curve without the slowing factor, so hiding finishes faster than
				// showing.
				var delta = Time.fixedDeltaTime*2.5F * Mathf.Sin(animProgress * Mathf.PI) + 0.001F; 
				animProgress+=delta;
				transform.localPosition = Vector3.Lerp(startPos, targetPosition, animProgress);

				for(int i=0; i<wheels.Length; i++)
				{
					// Wheels return to the rotations captured in Awake.
					wheels[i].localRotation = Quaternion.Lerp(tempRotations[i], startRotations[i], animProgress);
				}

				yield return null;
			}
			transform.localPosition = targetPosition;
			
			
			
			yield return null;
		}
		
		void StartShowAnim()
		{
			// Stopping both coroutines lets a new request interrupt one in progress. The new
			// coroutine reads its start values when it begins, so it continues from the current
			// pose.
			StopCoroutine("ShowAnim");
			StopCoroutine("HideAnim");
			targetPosition = shownPosition;
			StartCoroutine("ShowAnim");
		} 
		
		void StartHideAnim()
		{
			StopCoroutine("HideAnim");
			StopCoroutine("ShowAnim");
			targetPosition = hiddenPosition;
			StartCoroutine("HideAnim");
			  
		}
		
		public void Show()
		{
			StartShowAnim();
			// Assigning the property to itself reapplies the stored colour to the materials each
			// time the vehicle is shown.
			CurrentColorID = CurrentColorID;
		}
		
		/// <summary>
		/// Retargets the first animation entry on CameraGarageMain to run from the camera's current
		/// local position to the anchor's x, or startPosition's x, and that y raised by 5, keeping
		/// the current z.
		/// </summary>
		private void ChangePosition()
		{
			CameraPosition = GameObject.Find("CameraGarageMain");
			GameObjectAnimation currentCameraPositionAnimation = CameraPosition.GetComponent<GameObjectAnimation>();
			currentCameraPositionAnimation.Stop();
			currentCameraPositionAnimation.animationData[0].positionFrom = CameraPosition.transform.localPosition;
			currentCameraPositionAnimation.animationData[0].positionTo = CameraPosition.transform.localPosition;
			if(cameraAnchor == null)
			{
				currentCameraPositionAnimation.animationData[0].positionTo.x = startPosition.x;
				currentCameraPositionAnimation.animationData[0].positionTo.y = startPosition.y+5f;
			}
			else
			{
				currentCameraPositionAnimation.animationData[0].positionTo.x = cameraAnchor.localPosition.x;
				currentCameraPositionAnimation.animationData[0].positionTo.y = cameraAnchor.localPosition.y+5f;
			}
			
			
			currentCameraPositionAnimation.Play();
		}
		
		public void Hide()
		{
			StartHideAnim();
		}
		
		/// <summary>
		/// Takes the largest half extent on any axis over all child meshes' local bounds, so
		/// transform scale is not applied. With no meshes the result is 0.
		/// </summary>
		void CalculateMaxWidth()
		{
			float maxWidth = 0;
			var meshFilters = GetComponentsInChildren<MeshFilter>();
			foreach(var meshFilter in meshFilters)
			{
				var currentWidth = Mathf.Max(meshFilter.sharedMesh.bounds.extents.x, meshFilter.sharedMesh.bounds.extents.y, meshFilter.sharedMesh.bounds.extents.z);
				if(currentWidth>maxWidth)
				{
					maxWidth = currentWidth;
				}
			}
			MaxWidth = maxWidth;
		}
		
	}
}
