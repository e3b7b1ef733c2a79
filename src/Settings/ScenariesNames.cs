namespace Settings
{
	// The sceneries a level can play in; LevelSettings.SceneryName holds one of these names.
	public enum ScenariesNames
	{
		City,
		CityNight,
		Harbor,
		Desert,
		Winter
	}
}
