/*
 * Holds a list of ModuleRect items together with edge, offset and scale values that callers set
 * and read. Only the item list feeds GetCombinedBounds, which reports the right and bottom edges
 * of the union of all items.
 */
using System.Collections.Generic;

internal sealed class BoundsCollector
{
    private double _left;
    private double _top;
    private double _right;
    private double _bottom;

    private double _offsetX;
    private double _offsetY;

    private double _scale;
    /// <summary>
    /// Exposed directly by GetItems, so callers add items to this list itself.
    /// </summary>
    private List<ModuleRect> _points = new List<ModuleRect>();

    public BoundsCollector()
    {
    }

    internal List<ModuleRect> GetItems()
    {
        // Returns the live list rather than a copy, so changes made through it affect later
        // GetCombinedBounds calls.
        return _points;
    }

    internal Complex GetCombinedBounds()
    {
        if (_points.Count == 0)
        {
            // An empty list yields default(Complex), not a rectangle at the origin.
            return default(Complex);
        }

        // The accumulator starts as a zero-size rectangle at the origin, so that rectangle takes
        // part in the union as well.
        ModuleRect accumPoint = new ModuleRect(0d, 0d, 0d, 0d);
        for (int i = 0; i < _points.Count; i++)
        {
            accumPoint = ModuleRect.Union(accumPoint, _points[i]);
        }

        // Only the right and bottom edges of the union are returned; its left and top are dropped.
        return new Complex(accumPoint.Right(), accumPoint.Bottom());
    }

    public double GetLeft()
    {
        return _left;
    }
    public void SetLeft(double value)
    {
        _left = value;
    }
    public double GetTop()
    {
        return _top;
    }
    public void SetTop(double value)
    {
        _top = value;
    }
    public double GetRight()
    {
        return _right;
    }
    public void SetRight(double value)
    {
        _right = value;
    }
    public double GetBottom()
    {
        return _bottom;
    }
    public void SetBottom(double value)
    {
        _bottom = value;
    }
    public double GetOffsetX()
    {
        return _offsetX;
    }
    public void SetOffsetX(double value)
    {
        _offsetX = value;
    }
    public double GetOffsetY()
    {
        return _offsetY;
    }
    public void SetOffsetY(double value)
    {
        _offsetY = value;
    }
    public double GetScale()
    {
        return _scale;
    }
    public void SetScale(double value)
    {
        _scale = value;
    }
}
