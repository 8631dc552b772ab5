/// <summary>
/// Grid cell record extending SpaceMoveData with a distance and two flags.
/// </summary>
public class SpaceAttackData : SpaceMoveData
{
	public int dist;

	public bool check;

	public bool impassable;
}
