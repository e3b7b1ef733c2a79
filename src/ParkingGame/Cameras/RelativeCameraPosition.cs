namespace ParkingGame.Cameras
{
	// Sides of the car an outside camera can take; each step turns the yaw by 90 degrees.
	public enum RelativeCameraPosition
	{
		Back,
		Left,
		Front,
		Right
	}
}
