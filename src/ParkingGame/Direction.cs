namespace ParkingGame
{
	// The turn a traffic car signals at its next crossroad.
	public enum Direction
	{
		None,
		Left,
		Right
	}
}
