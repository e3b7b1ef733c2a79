using ParkingGame.Settings;
using UnityEngine;

// Settings of the running game, kept across scenes; created on first use.
public class GameSettings : MonoBehaviour
{
	private static GameSettings instance;

	public static GameSettings Instance
	{
		get
		{
			if (instance == null)
				instance = new GameObject("GameSettings").AddComponent<GameSettings>();
			return instance;
		}
	}

	// The level the menus chose and the level scene plays.
	public LevelSettings loadedLevelSettings = new LevelSettings();

	void Awake()
	{
		if (instance == null)
			instance = this;
		DontDestroyOnLoad(gameObject);
	}
}
