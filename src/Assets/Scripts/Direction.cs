namespace Extensions
{
	// Local axis of an object that SnappingObject lines up with its socket's same axis
	public enum Direction
	{
		Forward,
		Right,
		Up
	}
}
