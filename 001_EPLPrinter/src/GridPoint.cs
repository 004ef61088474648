/// <summary>
/// Mutable value-type pair of integer X and Y coordinates.
/// </summary>
internal struct GridPoint
{
    public int X;
    public int Y;

    public GridPoint(int x, int y)
    {
        X = x;
        Y = y;
    }
}
