using System;
using System.Collections;
using UnityEngine;

namespace ParkingGame.Gameplay
{
	// Runs the level. A host puts it in the scene with the PlayerVehicles; one frame after its Start it
	// calls LoadLevel (so every subscriber's Start has run), then the level screen calls StartGame,
	// RestartGame and EndGame.
	public class GameManager : MonoBehaviour
	{
		public static GameManager Instance;

		public event Action LevelLoaded;
		public event Action VehicleLoaded;
		public event Action GameStarted;
		public event Action GameRestart;

		public PlayerVehicle Vehicle { get; private set; }
		public float ElapsedTime { get; private set; }
		public bool IsGameStarted { get; private set; }
		public GameState GameState { get; private set; }

		void Awake()
		{
			Instance = this;
			GameState = GameState.Loading;
		}

		void Start()
		{
			StartCoroutine(LoadAfterFrame());
		}

		IEnumerator LoadAfterFrame()
		{
			yield return null;
			LoadLevel();
		}

		void Update()
		{
			if (IsGameStarted)
				ElapsedTime += Time.deltaTime;
		}

		void OnDestroy()
		{
			if (Instance == this)
				Instance = null;
		}

		// Takes the scene's vehicle of the loaded VehicleType (else the first one) as Vehicle.
		public void LoadLevel()
		{
			if (LevelLoaded != null)
				LevelLoaded();

			VehicleType wanted = GameSettings.Instance.loadedLevelSettings.VehicleType;
			PlayerVehicle[] vehicles = FindObjectsOfType<PlayerVehicle>();
			Vehicle = vehicles.Length > 0 ? vehicles[0] : null;
			foreach (PlayerVehicle v in vehicles)
			{
				if (v.vehicleType == wanted)
				{
					Vehicle = v;
					break;
				}
			}
			if (VehicleLoaded != null)
				VehicleLoaded();

			GameState = GameState.Ready;
		}

		public void StartGame()
		{
			IsGameStarted = true;
			ElapsedTime = 0;
			GameState = GameState.Playing;
			if (GameStarted != null)
				GameStarted();
		}

		public void RestartGame()
		{
			if (GameRestart != null)
				GameRestart();
			StartGame();
		}

		public void EndGame()
		{
			IsGameStarted = false;
			GameState = GameState.EndGameAnimation;
		}
	}
}
