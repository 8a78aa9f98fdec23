/// <summary>
/// Holds two tiles, a and b, as one pair.
/// </summary>
public class TilePair
{
    public Tile a;
    public Tile b;
}
