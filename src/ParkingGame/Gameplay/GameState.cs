namespace ParkingGame.Gameplay
{
	// Where the level is: loading, ready to start, played, or showing its end.
	public enum GameState
	{
		Loading,
		Ready,
		Playing,
		EndGameAnimation
	}
}
