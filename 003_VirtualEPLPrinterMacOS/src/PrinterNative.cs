/*
 * Wraps the Windows print spooler API in winspool.drv to set up and tear down a local printer.
 * CreateDocumentInfo builds the fixed-size record that ConfigurePort and ConfigureMonitor pass to
 * SendXcvCommand. SendXcvCommand opens a server-administer handle, copies the record into
 * unmanaged memory and sends it with XcvData. AddLocalPrinter registers a printer on a given port
 * through a level 2 PrinterInfo2, and DeleteLocalPrinter removes one by name. Each failed open or
 * add call is turned into an exception that carries the Win32 error text.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

internal sealed partial class PrinterNative
{
	#region Imports

	[DllImport("winspool.drv", EntryPoint = "AddPrinter", CharSet = CharSet.Auto, SetLastError = true)]
	private static extern IntPtr AddPrinter(string serverName, uint level, [In] ref PrinterInfo2 printerInfo);

	[DllImport("winspool.drv", EntryPoint = "OpenPrinterW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	private static extern bool OpenPrinter(string printerName, out IntPtr printerHandle, ref PrinterDefaults defaults);

	[DllImport("winspool.drv", EntryPoint = "ClosePrinter")]
	private static extern bool ClosePrinter(IntPtr printerHandle);

	[DllImport("winspool.drv", EntryPoint = "DeletePrinter")]
	private static extern bool DeletePrinter(IntPtr printerHandle);

	[DllImport("winspool.drv", EntryPoint = "XcvDataW", CharSet = CharSet.Unicode)]
	private static extern bool XcvData(IntPtr xcvHandle, string dataName, IntPtr inputData, uint inputDataSize, out IntPtr outputData, uint outputDataSize, out uint outputNeeded, out uint status);

	[DllImport("winspool.drv", EntryPoint = "EnumPortsA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
	private static extern int EnumPorts(string serverName, int level, IntPtr portBuffer, int bufferSize, ref int bytesNeeded, ref int portsReturned);

	#endregion

	internal static void ConfigurePort(DocumentInfo portData)
	{
		// This and ConfigureMonitor send to the same target string and differ only in the command
		// name passed to XcvData.
		SendXcvCommand(portData, EmbeddedStringResolver.ResolveString(-1158016992), EmbeddedStringResolver.ResolveString(-1158016938));
	}

	internal static void ConfigureMonitor(DocumentInfo portData)
	{
		SendXcvCommand(portData, EmbeddedStringResolver.ResolveString(-1158016951), EmbeddedStringResolver.ResolveString(-1158016938));
	}

	internal static void SendXcvCommand(DocumentInfo portData, string command, string target)
	{
		IntPtr xcvHandle;
		// The handle is used only for XcvData, so only ServerAdminister access is requested; the
		// data type and devmode pointers stay zero.
		PrinterDefaults defaults = new PrinterDefaults() { DesiredAccess = PrinterAccess.ServerAdminister };

		// The name opened is a resolved prefix followed by target. On failure nothing has been
		// allocated yet, so throwing here leaves no buffer to free.
		if (!OpenPrinter(EmbeddedStringResolver.ResolveString(-1158016902) + target, out xcvHandle, ref defaults))
			throw new Exception(EmbeddedStringResolver.ResolveString(-1158016875) + target + EmbeddedStringResolver.ResolveString(-1158016864) + new Win32Exception(Marshal.GetLastWin32Error()).Message);

		try
		{
			// Marshal.SizeOf works from the fixed SizeConst values of DocumentInfo, so the size is
			// the same on every call whatever the strings hold. It is written into RequiredSize
			// before marshalling, so the unmanaged copy carries its own length.
			uint size = (uint)Marshal.SizeOf(portData);
			portData.RequiredSize = size;

			IntPtr buffer = Marshal.AllocHGlobal((int)size);
			Marshal.StructureToPtr(portData, buffer, true);
			try
			{
				IntPtr outputData;
				uint outputNeeded;
				uint status;
				// The output buffer size is 0, so no data is expected back. The status that
				// XcvData reports goes into the exception text along with the last Win32 error.
				if (!XcvData(xcvHandle, command, buffer, size, out outputData, 0u, out outputNeeded, out status))
				{
					throw new Exception(EmbeddedStringResolver.ResolveString(-1158016855) + command
						+ EmbeddedStringResolver.ResolveString(-1158016806) + status
						+ EmbeddedStringResolver.ResolveString(-1158016778) + new Win32Exception(Marshal.GetLastWin32Error()).Message);
				}
			}
			finally
			{
				// The unmanaged copy is freed whether XcvData succeeds or throws, and this happens
				// before the outer finally closes the handle.
				Marshal.FreeHGlobal(buffer);
			}
		}
		finally
		{
			ClosePrinter(xcvHandle);
		}
	}

	internal static DocumentInfo CreateDocumentInfo(string name, int portNumber)
	{
		// RequiredSize stays 0 here and is set later by SendXcvCommand. Level is portNumber cast
		// to uint, so -1 becomes 4294967295. Address and DescriptionText get the same resolved
		// string.
		DocumentInfo portData = new DocumentInfo()
		{
			Major = 1u,
			Minor = 1u,
			Level = (uint)portNumber,
			Reserved = 0u,
			Name = name,
			Address = EmbeddedStringResolver.ResolveString(-1158016776),
			DescriptionText = EmbeddedStringResolver.ResolveString(-1158016776),
			Community = string.Empty,
			Attributes = 0u,
			Type = 1u
		};
		return portData;
	}

	internal static void AddLocalPrinter(string printerName, string portName)
	{
		IntPtr nullPointer = new IntPtr(0);
		IntPtr printerHandle;
		// default(PrinterInfo2) leaves Priority, Status and the other numeric fields not assigned
		// below at zero.
		PrinterInfo2 printerInfo = default(PrinterInfo2);

		printerInfo.ServerName = string.Empty;
		printerInfo.PrinterName = printerName;
		printerInfo.ShareName = string.Empty;
		printerInfo.PortName = portName;
		printerInfo.DriverName = EmbeddedStringResolver.ResolveString(-1158016792);
		printerInfo.Comment = string.Empty;
		printerInfo.Location = EmbeddedStringResolver.ResolveString(-1158016766);
		printerInfo.DevMode = nullPointer;
		printerInfo.SeparatorFile = string.Empty;
		printerInfo.PrintProcessor = EmbeddedStringResolver.ResolveString(-1158016714);
		printerInfo.Datatype = EmbeddedStringResolver.ResolveString(-1158016731);
		printerInfo.Parameters = string.Empty;
		printerInfo.SecurityDescriptor = nullPointer;
		printerInfo.Attributes = 4097u;

		// A null server name targets the local machine, and level 2 tells AddPrinter to read the
		// buffer as PrinterInfo2.
		printerHandle = AddPrinter(null, 2u, ref printerInfo);
		if (printerHandle == IntPtr.Zero)
			throw new Exception(string.Concat(EmbeddedStringResolver.ResolveString(-1157643214), printerName, EmbeddedStringResolver.ResolveString(-1158016864), new Win32Exception(Marshal.GetLastWin32Error()).Message));

		// The returned handle is used only to confirm success, so it is closed at once; the
		// printer itself stays installed.
		ClosePrinter(printerHandle);
	}

	internal static bool DeleteLocalPrinter(string printerName)
	{
		IntPtr printerHandle;
		PrinterDefaults defaults = new PrinterDefaults() { DesiredAccess = PrinterAccess.PrinterAllAccess };

		if (!OpenPrinter(printerName, out printerHandle, ref defaults))
			throw new Exception(EmbeddedStringResolver.ResolveString(-1158016656) + printerName + EmbeddedStringResolver.ResolveString(-1158016864) + new Win32Exception(Marshal.GetLastWin32Error()).Message);

		try
		{
			// Unlike the open failure above, a false result from DeletePrinter is returned to the
			// caller rather than thrown. The handle is closed after the delete call either way.
			return DeletePrinter(printerHandle);
		}
		finally
		{
			ClosePrinter(printerHandle);
		}
	}

	#region Type Declarations

	/// <summary>
	/// Passed by ref to OpenPrinter, so its field order has to match the native defaults record:
	/// data type pointer, then devmode pointer, then access mask.
	/// </summary>
	private struct PrinterDefaults
	{
		public IntPtr DataTypePointer;
		public IntPtr DevModePointer;
		public PrinterAccess DesiredAccess;
	}

	internal struct PrinterNameEntry
	{
		public string Name;
		public string Description;
		public string Comment;
		public PortType Kind;
		internal int Padding;
	}

	/// <summary>
	/// SendXcvCommand sends this record as raw bytes. Each ByValTStr field is a fixed inline
	/// Unicode buffer whose SizeConst counts characters including the terminator, so longer strings
	/// are cut; a 70-character Name keeps 63.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal struct DocumentInfo
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string Name;
		public uint Major;
		public uint Minor;
		public uint RequiredSize;
		public uint Reserved;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 49)]
		public string DescriptionText;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
		public string Community;
		public uint Options;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
		public string Vendor;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
		public string Address;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 540)]
		public byte[] Padding;
		public uint Level;
		public uint Attributes;
		public uint Type;
	}

	/// <summary>
	/// Field order mirrors the native level 2 printer record because AddPrinter reads it by
	/// position. CharSet.Auto keeps the LPTStr strings in the same encoding as the Auto-resolved
	/// AddPrinter entry point.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
	internal struct PrinterInfo2
	{
		[MarshalAs(UnmanagedType.LPTStr)]
		public string ServerName;
		[MarshalAs(UnmanagedType.LPTStr)]
		public string PrinterName;
		[MarshalAs(UnmanagedType.LPTStr)]
		public string ShareName;
		[MarshalAs(UnmanagedType.LPTStr)]
		public string PortName;
		[MarshalAs(UnmanagedType.LPTStr)]
		public string DriverName;
		[MarshalAs(UnmanagedType.LPTStr)]
		public string Comment;
		[MarshalAs(UnmanagedType.LPTStr)]
		public string Location;
		public IntPtr DevMode;
		[MarshalAs(UnmanagedType.LPTStr)]
		public string SeparatorFile;
		[MarshalAs(UnmanagedType.LPTStr)]
		public string PrintProcessor;
		[MarshalAs(UnmanagedType.LPTStr)]
		public string Datatype;
		[MarshalAs(UnmanagedType.LPTStr)]
		public string Parameters;
		public IntPtr SecurityDescriptor;
		public uint Attributes;
		public uint Priority;
		public uint DefaultPriority;
		public uint StartTime;
		public uint UntilTime;
		public uint Status;
		public uint JobCount;
		public uint AveragePagesPerMinute;
	}

	#endregion
}
