using System;

/// <summary>
/// Marks a method with a byte value. Nothing reads it back; no behaviour hangs on it.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
internal sealed class ByteValueAttribute : Attribute
{
    internal byte Value { get; }

    internal ByteValueAttribute(byte a_value) => Value = a_value;
}
