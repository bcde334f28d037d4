/// <summary>
/// Names the camera views: the game view and the left, center and right field.
/// </summary>
public static class MoveCameraController
{
	public enum eViewDirection { Game, LeftField, CenterField, RightField }
}
