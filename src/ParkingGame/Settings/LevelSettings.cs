using System;

namespace ParkingGame.Settings
{
	// One level's choice: its scenery (a ScenariesNames name) and the player's vehicle.
	[Serializable]
	public class LevelSettings
	{
		public string SceneryName;
		public VehicleType VehicleType;
	}
}
