using System;

namespace Garage
{
	/// The saved part of a garage vehicle: its type and chosen colour (0 = default colour).
	[Serializable]
	public class GarageVehicleSerializableParameters
	{
		public VehicleType vehicleType;
		public int currentColorID;
	}
}
