namespace ParkingGame.Traffic_v2
{
	// Kinds of traffic cars.
	public enum TrafficVehicleType
	{
		Sedan,
		Hatchback,
		Van,
		Truck,
		Bus
	}
}
