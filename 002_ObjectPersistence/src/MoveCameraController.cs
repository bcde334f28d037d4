// The views MoveCamera can take (its tweakable cameras, counted from 1).
public static class MoveCameraController
{
	public enum eViewDirection { Game, LeftField, CenterField, RightField }
}
