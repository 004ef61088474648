using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

/// <summary>
/// The other half of PrinterNative: whether a port already exists, and the spooler's access and
/// port-type values.
/// </summary>
internal sealed partial class PrinterNative
{
	/// <summary>
	/// True if the local spooler already has a port of that name (EnumPorts, level 2).
	/// </summary>
	internal static bool PortExists(string portName)
	{
		int bytesNeeded = 0;
		int portsReturned = 0;

		// The first call only asks for the buffer size.
		EnumPorts(null, 2, IntPtr.Zero, 0, ref bytesNeeded, ref portsReturned);
		if (bytesNeeded == 0)
			return false;

		IntPtr buffer = Marshal.AllocHGlobal(bytesNeeded);
		try
		{
			if (EnumPorts(null, 2, buffer, bytesNeeded, ref bytesNeeded, ref portsReturned) == 0)
				throw new Win32Exception(Marshal.GetLastWin32Error());

			int entrySize = Marshal.SizeOf(typeof(PrinterNameEntry));
			for (int i = 0; i < portsReturned; i++)
			{
				PrinterNameEntry entry = (PrinterNameEntry)Marshal.PtrToStructure(new IntPtr(buffer.ToInt64() + i * entrySize), typeof(PrinterNameEntry));
				if (string.Equals(entry.Name, portName, StringComparison.OrdinalIgnoreCase))
					return true;
			}
			return false;
		}
		finally
		{
			Marshal.FreeHGlobal(buffer);
		}
	}

	/// <summary>
	/// Spooler access rights (ACCESS_MASK) asked for when a printer or server handle is opened.
	/// </summary>
	internal enum PrinterAccess
	{
		ServerAdminister = 0x00000001,
		PrinterAllAccess = 0x000F000C
	}

	/// <summary>
	/// Port type flags of a level-2 port entry.
	/// </summary>
	[Flags]
	internal enum PortType
	{
		Write = 0x1,
		Read = 0x2,
		Redirected = 0x4,
		NetAttached = 0x8
	}
}
