/// <summary>
/// One module or bar of a symbol, in the encoder's units (inches): position, size, whether it is
/// dark, and an optional colour (0 when the symbol has none).
/// </summary>
internal sealed class ModuleRect
{
    private double x;
    private double y;
    private double width;
    private double height;
    private bool dark;
    private uint color;

    public ModuleRect(double x, double y, double width, double height)
        : this(x, y, width, height, true)
    {
    }

    public ModuleRect(double x, double y, double width, double height, bool dark)
    {
        this.x = x;
        this.y = y;
        this.width = width;
        this.height = height;
        this.dark = dark;
    }

    public ModuleRect(double x, double y, double width, double height, uint color)
        : this(x, y, width, height, true)
    {
        this.color = color;
    }

    public double GetX() { return x; }
    public void SetX(double value) { x = value; }
    public double GetY() { return y; }
    public void SetY(double value) { y = value; }
    public double GetWidth() { return width; }
    public double GetHeight() { return height; }
    public double Right() { return x + width; }
    public double Bottom() { return y + height; }
    public bool IsDark() { return dark; }
    public uint GetColor() { return color; }

    /// <summary>
    /// The smallest rectangle holding both.
    /// </summary>
    public static ModuleRect Union(ModuleRect a, ModuleRect b)
    {
        double left = System.Math.Min(a.x, b.x);
        double top = System.Math.Min(a.y, b.y);
        double right = System.Math.Max(a.Right(), b.Right());
        double bottom = System.Math.Max(a.Bottom(), b.Bottom());
        return new ModuleRect(left, top, right - left, bottom - top);
    }
}
