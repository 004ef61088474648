/*
 * An exception that carries a numeric printer error code, backed by a shared table of
 * code-to-message text that the static constructor fills once. The one-argument constructor looks
 * its message up in that table, while the two-argument one takes the message as given. Either way,
 * the code can be read or replaced afterwards.
 */
using System;
using System.Collections.Generic;

internal sealed class PrinterException : Exception
{
    private int errorCode;

    private static Dictionary<int, string> messages;

    /// <summary>
    /// The code must be a key added in the static constructor, or the dictionary lookup throws
    /// KeyNotFoundException before this exception is built.
    /// </summary>
    public PrinterException(int code) : base(PrinterException.GetErrorMessages()[code])
    {
        this.errorCode = code;
    }

    public PrinterException(int code, string message) : base(message)
    {
        this.errorCode = code;
    }

    static PrinterException()
    {
        // Seventeen codes are registered, and a duplicate key here would make Add throw and fail
        // the type's initialization.
        PrinterException.messages = new Dictionary<int, string>();
        PrinterException.messages.Add(10000, StringTable.bad(1869675400));
        PrinterException.messages.Add(11000, StringTable.bad(1869675356));
        PrinterException.messages.Add(11001, StringTable.bad(1869675278));
        PrinterException.messages.Add(11002, StringTable.bad(1869675210));
        PrinterException.messages.Add(12000, StringTable.bad(1869675141));
        PrinterException.messages.Add(13000, StringTable.bad(1869675087));
        PrinterException.messages.Add(14000, StringTable.bad(1869675045));
        PrinterException.messages.Add(14001, StringTable.bad(1869661690));
        PrinterException.messages.Add(14002, StringTable.bad(1869661669));
        PrinterException.messages.Add(14003, StringTable.bad(1869661599));
        PrinterException.messages.Add(14004, StringTable.bad(1869661523));
        PrinterException.messages.Add(14005, StringTable.bad(1869661461));
        PrinterException.messages.Add(14006, StringTable.bad(1869661418));
        PrinterException.messages.Add(15000, StringTable.bad(1869661329));
        PrinterException.messages.Add(16000, StringTable.bad(1869661253));
        PrinterException.messages.Add(20000, StringTable.bad(1869661222));
        PrinterException.messages.Add(17000, StringTable.bad(1869662106));
    }

    public int GetErrorCode()
    {
        return this.errorCode;
    }

    public void SetErrorCode(int code)
    {
        this.errorCode = code;
    }

    public static Dictionary<int, string> GetErrorMessages()
    {
        return PrinterException.messages;
    }
}
