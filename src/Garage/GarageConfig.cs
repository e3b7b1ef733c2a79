using System.Collections.Generic;

namespace Garage
{
	/// The saved garage: the current vehicle type and each vehicle's parameters.
	public class GarageConfig
	{
		public VehicleType CurrentVehicleType;
		public List<GarageVehicleSerializableParameters> vehicles = new List<GarageVehicleSerializableParameters>();

		/// Gives the vehicle's parameters, adding fresh ones the first time a type is asked for.
		public GarageVehicleSerializableParameters GetSerializableParameters(VehicleType vehicleType)
		{
			foreach(var p in vehicles)
			{
				if(p.vehicleType == vehicleType)
					return p;
			}
			var parameters = new GarageVehicleSerializableParameters();
			parameters.vehicleType = vehicleType;
			vehicles.Add(parameters);
			return parameters;
		}
	}
}
