/*
 * Each time a vehicle is loaded, shows only the child of imagesParent whose name matches the
 * loaded level's vehicle type, and hides the others.
 */
using UnityEngine;
using ParkingGame.Gameplay;
using ParkingGame.Settings;

public class EnableVehicleIcon : MonoBehaviour {
	public Transform imagesParent;

	void OnDestroy () {
		if (GameManager.Instance != null)
			GameManager.Instance.VehicleLoaded -= GameManager_Instance_VehicleLoaded;
	}

	void Start () {
		GameManager.Instance.VehicleLoaded += GameManager_Instance_VehicleLoaded;
	}

	void GameManager_Instance_VehicleLoaded ()
	{
		if (imagesParent != null)
		{
			var vehicle = GameSettings.Instance.loadedLevelSettings.VehicleType;
			
			foreach (Transform t in imagesParent)
			{
				// The compare is an exact, case-sensitive match against the enum's name, so a
				// child with any other name stays hidden.
				if (t.name == vehicle.ToString())
				{
					t.gameObject.SetActive(true);
				}
				else
				{
					t.gameObject.SetActive(false);
				}
			}
		}
	}
}
