using UnityEngine;

namespace Garage
{
	/// The garage screen; holds its colour picker.
	public class GarageManager : MonoBehaviour
	{
		private static GarageManager instance;
		public static GarageManager Instance
		{
			get
			{
				if(instance == null)
					instance = FindObjectOfType<GarageManager>();
				return instance;
			}
		}

		public GarageColorsList colorPicker;
	}
}
