/// <summary>
/// The player's vehicles; the level's vehicle icons and the garage's vehicles are named after these.
/// </summary>
public enum VehicleType
{
	Sedan,
	Hatchback,
	Pickup,
	Suv,
	Sport
}
