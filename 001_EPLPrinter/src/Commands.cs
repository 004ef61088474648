/// <summary>
/// Chunk types looked up by ObjectFactory, and the texts of the errors of the chunk classes.
/// </summary>
internal static class Commands
{
    /// <summary>The palette chunk.</summary>
    public const string COMMAND_DM_R = "PLTE";

    public const string COMMAND_MANAGER_GET_PRINTER_CONFIG_R = COMMAND_DM_R;

    /// <summary>The physical pixel size chunk.</summary>
    public const string COMMAND_MANAGER_GET_PRINTER_COORD_SYS_R = "pHYs";

    /// <summary>The last-modification time chunk.</summary>
    public const string COMMAND_MANAGER_GET_FORMAT_END_R = "tIME";

    /// <summary>The transparency chunk.</summary>
    public const string COMMAND_MANAGER_GET_FIRMWARE_VERSION_R = "tRNS";

    /// <summary>GS1 DataBar carries digits only.</summary>
    public const string ACCEPTED_CHARS_CODE128_ONLY = "0123456789";

    public const string COMMAND_MANAGER_NA_ERROR_MSG = "Chunks can be queued only on a chunk list for writing";

    public const string COMMAND_RANGE_ERROR_MSG = "Palette entry count out of range: ";

    public const string FILE_NOT_FOUND_ERROR_MSG = "File not found: ";

    public const string FILE_NOT_FOUND_ERROR_MSG_SUFFIX = "";

    public const string FILE_ALREADY_EXISTS_ERROR_MSG = "File already exists: ";

    public const string FILE_ALREADY_EXISTS_ERROR_MSG_SUFFIX = " (overwrite not allowed)";
}
