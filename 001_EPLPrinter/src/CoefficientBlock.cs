/*
 * Holds eight double coefficients as a 32-byte binary record. Serialize converts each one with
 * ByteConverter.DoubleToInt100000 and writes it as a 32-bit integer at offsets 0, 4, …, 28 in
 * coefficient order. Deserialize checks the length and then reverses this with IntToDouble100000.
 * SetCoefficients and GetCoefficients move the values in and out in the same order, and CopyFrom
 * copies them between records.
 */
using System;
using SkiaSharp;

internal sealed class CoefficientBlock : WrappedValue
{
    public CoefficientBlock(string id, PngImageInfo options) : base(id, options)
    {
    }


    /// <summary>
    /// The number in each name maps to byte offset 4 × (n − 1) in the record, so coefficient3 sits
    /// at offset 8.
    /// </summary>
    private double coefficient1;
    private double coefficient2;
    private double coefficient3;
    private double coefficient4;
    private double coefficient5;
    private double coefficient6;
    private double coefficient7;
    private double coefficient8;

    public override Record.RecordKind GetKind()
    { return Record.RecordKind.Binary; }

    public override ByteWriter Serialize()
    {
        // The chunk is sized for exactly eight 4-byte integers, which is the length Deserialize
        // insists on.
        ByteWriter buffer = this.CreateChunk(32, true);

        ByteConverter.WriteInt32(ByteConverter.DoubleToInt100000(coefficient1), buffer.data, 0);
        ByteConverter.WriteInt32(ByteConverter.DoubleToInt100000(coefficient2), buffer.data, 4);
        ByteConverter.WriteInt32(ByteConverter.DoubleToInt100000(coefficient3), buffer.data, 8);
        ByteConverter.WriteInt32(ByteConverter.DoubleToInt100000(coefficient4), buffer.data, 12);
        ByteConverter.WriteInt32(ByteConverter.DoubleToInt100000(coefficient5), buffer.data, 16);
        ByteConverter.WriteInt32(ByteConverter.DoubleToInt100000(coefficient6), buffer.data, 20);
        ByteConverter.WriteInt32(ByteConverter.DoubleToInt100000(coefficient7), buffer.data, 24);
        ByteConverter.WriteInt32(ByteConverter.DoubleToInt100000(coefficient8), buffer.data, 28);

        return buffer;
    }

    public override void Deserialize(ByteWriter buffer)
    {
        // Any payload other than 32 bytes is rejected before reading, so a short buffer never
        // yields partial coefficients.
        if (buffer.length != 32)
            throw new FormatException(StringTable.bad(1869636995) + buffer);

        coefficient1 = ByteConverter.IntToDouble100000(ByteConverter.ReadInt32(buffer.data, 0));
        coefficient2 = ByteConverter.IntToDouble100000(ByteConverter.ReadInt32(buffer.data, 4));
        coefficient3 = ByteConverter.IntToDouble100000(ByteConverter.ReadInt32(buffer.data, 8));
        coefficient4 = ByteConverter.IntToDouble100000(ByteConverter.ReadInt32(buffer.data, 12));
        coefficient5 = ByteConverter.IntToDouble100000(ByteConverter.ReadInt32(buffer.data, 16));
        coefficient6 = ByteConverter.IntToDouble100000(ByteConverter.ReadInt32(buffer.data, 20));
        coefficient7 = ByteConverter.IntToDouble100000(ByteConverter.ReadInt32(buffer.data, 24));
        coefficient8 = ByteConverter.IntToDouble100000(ByteConverter.ReadInt32(buffer.data, 28));
    }

    public override void CopyFrom(Record record)
    {
        // The cast throws InvalidCastException when record is some other Record type.
        CoefficientBlock other = (CoefficientBlock)record;
        this.coefficient1 = other.coefficient1;
        this.coefficient2 = other.coefficient2;
        this.coefficient3 = other.coefficient3;
        this.coefficient4 = other.coefficient4;
        this.coefficient5 = other.coefficient5;
        this.coefficient6 = other.coefficient6;
        this.coefficient7 = other.coefficient7;
        this.coefficient8 = other.coefficient8;
    }

    public void SetCoefficients(double v1, double v2, double v3, double v4, double v5, double v6, double v7, double v8)
    {
        coefficient1 = v1;
        coefficient3 = v3;
        coefficient5 = v5;
        coefficient7 = v7;

        coefficient2 = v2;
        coefficient4 = v4;
        coefficient6 = v6;
        coefficient8 = v8;

    }

    public double[] GetCoefficients()
    {
        // A new array is built on each call, so changing it does not change the record; index i
        // holds coefficient i + 1.
        double[] result = new double[8];

        result[0] = this.coefficient1;
        result[1] = this.coefficient2;

        result[2] = this.coefficient3;
        result[3] = this.coefficient4;
        result[4] = this.coefficient5;
        result[5] = this.coefficient6;
        result[6] = this.coefficient7;
        result[7] = this.coefficient8;

        return result;
    }
}
