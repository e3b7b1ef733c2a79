/*
 * Holds the garage vehicles, one per child of this object, and tracks the current one by index.
 * Awake collects them in child order and attaches each one's saved parameters from the config;
 * Start then selects the configured vehicle type. Every switch hides the current vehicle before
 * showing the new one. The colour picker's change event, subscribed when Instance first finds the
 * object, recolours whichever vehicle is current.
 */
using UnityEngine;

using Performance;
namespace Garage
{
	public class GarageVehiclesList : MonoBehaviour 
	{

		private static GarageVehiclesList instance;
		/// <summary>
		/// Finds the scene instance on first access and calls InitParams only then, so the colour
		/// event is subscribed once per found instance.
		/// </summary>
		public static GarageVehiclesList Instance
		{
			get
			{
				if(instance == null) 
				{
					instance = FindObjectOfType(typeof(GarageVehiclesList)) as GarageVehiclesList;
					instance.InitParams();
				}
				
				return instance;
			}
		}
		
		private GarageVehicle[] garageVehicles;

		
		private int currentIndex; 

		public GarageVehicle CurrentGarageVehicle
		{
			get
			{
				return garageVehicles[currentIndex];
			}
		}


		void Awake()
		{
			garageVehicles = new GarageVehicle[transform.childCount];
			for(int i=0; i<garageVehicles.Length; i++)
			{
				// Every child must carry a GarageVehicle component.
				garageVehicles[i] = transform.GetChild(i).GetComponent<GarageVehicle>();
			
				garageVehicles[i].serializableParameters = GarageConfigDataManager.Instance.Config.GetSerializableParameters(garageVehicles[i].vehicleType);
			}

			DevicePerformance.Instance.SetShaders();

			currentIndex = 0;
		}
		
		void Start () 
		{
			TryShowSpecificVehicle(GarageConfigDataManager.Instance.Config.CurrentVehicleType);
			// On a match the vehicle has already been shown, and this second Show restarts
			// ShowAnim from the current pose. If the type is not found, vehicle 0 is shown.
			CurrentGarageVehicle.Show();
		}

		private void InitParams()
		{
			if(GarageManager.Instance.colorPicker)
			{
				GarageColorsList.Instance.GarageVehicleColorChanged+=HandleGarageVehicleColorChanged;
			}
		}

		public void ShowNext()
		{
			CurrentGarageVehicle.Hide();
			// Wraps around: with 4 vehicles, index 3 goes to 0.
			currentIndex = (currentIndex+1)%garageVehicles.Length;
			CurrentGarageVehicle.Show();
		}
		
		public void ShowPrevious()
		{
			CurrentGarageVehicle.Hide();
			// Adding Length keeps the operand non-negative: index 0 with 4 vehicles gives (0 - 1 +
			// 4) % 4 = 3.
			currentIndex = (currentIndex-1+garageVehicles.Length)%garageVehicles.Length;
			CurrentGarageVehicle.Show();
		}

		/// <summary>
		/// The first matching vehicle wins. When no vehicle has this type, it returns false and
		/// leaves the selection unchanged.
		/// </summary>
		public bool TryShowSpecificVehicle(VehicleType vehicleType)
		{
			for(int i=0;i<garageVehicles.Length;i++)
			{
				if(garageVehicles[i].vehicleType == vehicleType)
				{
					CurrentGarageVehicle.Hide();
					currentIndex = i;
					CurrentGarageVehicle.Show();
					return true;
				} 
			}
			return false;
		}
		
		public bool IsSelectedFirst()
		{
			return (currentIndex == 0);
		}
		
		public bool IsSelectedLast()
		{
			return (currentIndex == garageVehicles.Length - 1);
		}
		
		private void HandleGarageVehicleColorChanged (int id)
		{
			CurrentGarageVehicle.CurrentColorID = id;
		}

		/// <summary>
		/// Returns the first match, or null when none matches.
		/// </summary>
		public GarageVehicle GetGarageVehicleOfVehicleType(VehicleType vehicleType)
		{
			for(int i=0;i<garageVehicles.Length;i++)
			{
				if(garageVehicles[i].vehicleType == vehicleType)
				{
					return garageVehicles[i];
				} 
			}
			return null;
		}
	}
}
