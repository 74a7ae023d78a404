/// <summary>
/// Four compass headings plus NONE; WordPanel casts indices 0 to 3 to these.
/// </summary>
public enum Direction
{
    WEST,
    NORTH,
    EAST,
    SOUTH,
    NONE
}
