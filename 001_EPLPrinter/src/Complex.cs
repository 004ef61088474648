/// <summary>
/// Holds a pair of doubles, a real part and an imaginary part, that are read and written only
/// through get and set methods.
/// </summary>
internal struct Complex
{
	private double real;

	private double imaginary;

	public Complex(double real, double imaginary)
	{
		this.real = real;
		this.imaginary = imaginary;
	}

	public double GetReal()
	{
		return this.real;
	}

	public void SetReal(double value)
	{
		this.real = value;
	}

	public double GetImaginary()
	{
		return this.imaginary;
	}

	public void SetImaginary(double value)
	{
		this.imaginary = value;
	}
}
