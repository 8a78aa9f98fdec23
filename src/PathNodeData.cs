/// <summary>
/// Holds one grid position as integer x and y.
/// </summary>
public class PathNodeData
{
	public int x;
	public int y;
}
