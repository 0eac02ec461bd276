/// <summary>
/// Axis sets for random movement, from None up to all three axes.
/// </summary>
public enum RandomMoveCoordinates{
	None,
	XY,
	XZ,
	YZ,
	XYZ,
}
