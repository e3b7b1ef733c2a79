using System;
using UnityEngine;

namespace Garage
{
	/// The colour picker: colours by id (0 is each vehicle's default colour) and the pick event.
	public class GarageColorsList : MonoBehaviour
	{
		private static GarageColorsList instance;
		public static GarageColorsList Instance
		{
			get
			{
				if(instance == null)
					instance = FindObjectOfType<GarageColorsList>();
				return instance;
			}
		}

		public Color[] colors;

		public event Action<int> GarageVehicleColorChanged;

		public Color GetColor(int id)
		{
			return colors[id];
		}

		/// The player picks colour id.
		public void PickColor(int id)
		{
			if(GarageVehicleColorChanged != null)
				GarageVehicleColorChanged(id);
		}
	}
}
