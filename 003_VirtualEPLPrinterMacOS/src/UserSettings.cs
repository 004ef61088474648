using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Serilog;

/// <summary>
/// Settings of the virtual printer
/// </summary>
sealed class UserSettings
{
    //Fields
    int _tcpPort;
    float _pageWidth = 203;
    float _pageHeight = 4;
    float _labelMargin = 6;
    string _viewerPath = EmbeddedStringResolver.ResolveString(-1157643431);
    string _metricSys = EmbeddedStringResolver.ResolveString(-1157643441);
    string _profileName = EmbeddedStringResolver.ResolveString(-1157643099);
    string _deviceName = EmbeddedStringResolver.ResolveString(-1157643395);
    string _dirPreferences = string.Empty;
    string _logFolder = EmbeddedStringResolver.ResolveString(-1157643757);
    bool _receiveAutomatically;
    bool _lockSettings;
    bool _autoOpenFileAfterWriting;

    //Accessors
    /// <summary>
    /// TCP port of the printer
    /// </summary>
    public int GetColumns() => _tcpPort;

    public void SetColumns(int value) => _tcpPort = value;

    /// <summary>
    /// Width of the label
    /// </summary>
    public float GetWidth() => _pageWidth;

    public void SetWidth(float value) => _pageWidth = value;

    /// <summary>
    /// Height of the label
    /// </summary>
    public float GetMargin() => _pageHeight;

    public void SetMargin(float value) => _pageHeight = value;

    /// <summary>
    /// Toogle if received labels are automatically processed
    /// </summary>
    public bool GetIsVisible() => _receiveAutomatically;

    public void SetIsVisible(bool value) => _receiveAutomatically = value;

    /// <summary>
    /// Margin of the label
    /// </summary>
    public float GetPadding() => _labelMargin;

    public void SetPadding(float value) => _labelMargin = value;

    public bool GetIsEnabled() => _autoOpenFileAfterWriting;

    public void SetIsEnabled(bool value) => _autoOpenFileAfterWriting = value;

    /// <summary>
    /// Viewer path
    /// </summary>
    public string GetTheme() => _viewerPath;

    public void SetTheme(string value) => _viewerPath = value;

    /// <summary>
    /// Measure system
    /// </summary>
    public string GetLanguage() => _metricSys;

    public void SetLanguage(string value) => _metricSys = value;

    /// <summary>
    /// Indicate if settings are locked
    /// </summary>
    public bool GetIsCompact() => _lockSettings;

    public void SetIsCompact(bool value) => _lockSettings = value;

    public string GetProfileName() => _profileName;

    public void SetProfileName(string value) => _profileName = value;

    public string GetExportFormat() => _deviceName;

    public void SetExportFormat(string value) => _deviceName = value;

    /// <summary>
    /// Directory for settings, the documents folder when not set
    /// </summary>
    public string GetDataFolder() => string.IsNullOrWhiteSpace(_dirPreferences) ? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) : _dirPreferences;

    public void SetDataFolder(string value) => _dirPreferences = value;

    public string GetLogFolder() => _logFolder;

    public void SetLogFolder(string value) => _logFolder = value;

    /// <summary>
    /// Get Machine Key
    /// </summary>
    /// <returns>Machine Key</returns>
    public string ComputeMachineId()
    {
        string idM = string.Empty;

        if (PlatformInfo.IsWindows())
        {
            RegistryKey? rkMach = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography");
            if (rkMach != null)
            {
                idM = (rkMach.GetValue("MachineGuid") == null) ? string.Empty : rkMach.GetValue("MachineGuid")!.ToString();
                rkMach.Close();
            }
        }
        else if (PlatformInfo.IsLinux())
        {
            try
            {
                var startInfo = new ProcessStartInfo("/bin/cat");
                startInfo.Arguments = "/etc/machine-id";
                startInfo.RedirectStandardOutput = true;
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = false;

                using (Process process = new()
                {
                    StartInfo = startInfo
                })
                {
                    process.Start();
                    idM = process.StandardOutput.ReadToEnd().Trim();
                }
            }
            catch
            {

            }
        }
        else if (PlatformInfo.IsMacOS())
        {
            try
            {
                var startInfo = new ProcessStartInfo("/usr/sbin/ioreg");
                startInfo.Arguments = "-rd1 -c IOPlatformExpertDevice";
                startInfo.RedirectStandardOutput = true;
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = false;

                using (Process process = new()
                {
                    StartInfo = startInfo
                })
                {
                    process.Start();

                    var results = Regex.Matches(process.StandardOutput.ReadToEnd().Trim(), @"[0-9a-zA-Z]{8}\-[0-9a-zA-Z]{4}\-[0-9a-zA-Z]{4}\-[0-9a-zA-Z]{4}\-[0-9a-zA-Z]{12}");

                    if (results.Count > 0)
                    {
                        idM = results[0].Value.Replace("\\", string.Empty).Replace("\"", string.Empty);
                    }
                }
            }
            catch
            {

            }
        }

        using (MD5 md5Hash = MD5.Create())
        {
            byte[] data = md5Hash.ComputeHash(Encoding.ASCII.GetBytes(idM));
            idM = ByteArrayToString(data);
        }

        return idM;
    }

    /// <summary>
    /// Get Machine User Name 
    /// </summary>
    public static string CurrentUserName()
    {
        return Environment.UserName;
    }

    /// <summary>
    /// Read the shared data file
    /// </summary>
    /// <returns>content</returns>
    public string ReadStoredData()
    {
        string content = string.Empty;

        if (Directory.Exists(GetAppAllUsersRoamingFolder()))
        {
            if (!File.Exists(GetFilePath()))
            {
                Log.Error("Archivo URLHistory no existe");
            }
            else
            {
                try
                {
                    content = File.ReadAllText(GetFilePath());
                }
                catch (Exception e)
                {
                    Log.Error("Error leyendo archivo URLHistory : " + e.Message);
                    return string.Empty;
                }
            }
        }
        return content;
    }

    /// <summary>
    /// Write the shared data file
    /// </summary>
    /// <param name="content">content to write</param>		
    public void WriteStoredData(string content)
    {
        if (Directory.Exists(GetAppAllUsersRoamingFolder()))
        {
            try
            {
                File.WriteAllText(GetFilePath(), content);
            }
            catch (Exception e)
            {
                Log.Error("Error guardando archivo URLHistory: " + e.Message);
            }
        }
    }

    /// <summary>
    /// Get the app folder in the common app data folder
    /// </summary>        
    /// <returns>folder path</returns>
    private static string GetAppAllUsersRoamingFolder()
    {
        var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Program.AppName);

        if (!Directory.Exists(folder))
        {
            try
            {
                Directory.CreateDirectory(folder);
            }
            catch (Exception e)
            {
                Log.Error("Error creando directorio de perfiles en AppRoaming  All Users: " + e.Message);
            }
        }
        return folder;
    }

    /// <summary>
    /// Get shared data file path
    /// </summary>
    /// <returns>file path</returns>
    private static string GetFilePath()
    {
        return Path.Combine(GetAppAllUsersRoamingFolder(), EmbeddedStringResolver.ResolveString(-1157644084));
    }

    /// <summary>
    /// Get the app folder in the local app data folder
    /// </summary>        
    /// <returns>folder path</returns>
    private static string GetAppLocalAppDataFolder()
    {
        var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Program.AppName);

        if (!Directory.Exists(folder))
        {
            try
            {
                Directory.CreateDirectory(folder);
            }
            catch (Exception e)
            {
                Log.Error("Error creando directorio de perfiles en AppRoaming  All Users: " + e.Message);
            }
        }
        return folder;
    }

    /// <summary>
    /// Get settings file path
    /// </summary>        
    /// <returns>file path</returns>
    private static string GetFileSettingsLocalAppDataPath()
    {
        return Path.Combine(GetAppLocalAppDataFolder(), EmbeddedStringResolver.ResolveString(-1157640700));
    }

    /// <summary>
    /// Get logs folder
    /// </summary>        
    /// <returns>folder path</returns>
    internal static string GetLocalLogFolder()
    {
        var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Program.AppName, EmbeddedStringResolver.ResolveString(-1157640606));

        if (!Directory.Exists(folder))
        {
            try
            {
                Directory.CreateDirectory(folder);
            }
            catch (Exception e)
            {
                Log.Error("Error creando directorio de logs: " + e.Message);
            }
        }
        return folder;
    }

    /// <summary>
    /// Get log file path
    /// </summary>        
    /// <returns>file path</returns>
    internal static string GetLocalLogFilePath()
    {
        return Path.Combine(GetLocalLogFolder(), EmbeddedStringResolver.ResolveString(-1157643994));
    }

    /// <summary>
    /// Load settings from the settings file
    /// </summary>        
    /// <returns>new settings</returns>
    public static UserSettings Load()
    {
        try
        {
            string strFilePath = GetFileSettingsLocalAppDataPath();

            if (File.Exists(strFilePath))
            {
                return UserSettings.FromHashtable((Hashtable)JsonCodec.Parse(File.ReadAllText(strFilePath)));
            }
        }
        catch (Exception e)
        {
            Log.Error("Error abriendo archivo de settings: " + e.Message);
        }
        return new UserSettings();
    }

    /// <summary>
    /// Save settings to the settings file
    /// </summary>
    public void Save()
    {
        try
        {
            string strFilePath = GetFileSettingsLocalAppDataPath();
            string strData = JsonCodec.Serialize(ToHashtable(this));
            File.WriteAllText(strFilePath, strData);
        }
        catch (Exception e)
        {
            Log.Error("Error guardando configuraciones: " + e.Message);
        }
    }

    /// <summary>
    /// Put the settings in a table
    /// </summary>        
    /// <returns>table of settings</returns>
    public static Hashtable ToHashtable(UserSettings settings)
    {
        Hashtable toReturn = new()
        {
            { "TcpPort", settings.GetColumns() },
            { "PageWidth", settings.GetWidth() },
            { "PageHeight", settings.GetMargin() },
            { "LabelMargin", settings.GetPadding() },
            { "ReceiveAutomatically", settings.GetIsVisible() },
            { "GSViwerPath", settings.GetTheme() },
            { "MetricSystem", settings.GetLanguage() },
            { "LockSettings", settings.GetIsCompact() },
            { "CheckForUpdates", settings.GetIsEnabled() },
            { EmbeddedStringResolver.ResolveString(-1157641582), settings.GetProfileName() },
            { "DirSettings", settings.GetDataFolder() },
            { "DeviceName", settings.GetExportFormat()},
            { EmbeddedStringResolver.ResolveString(-1157641567), settings.GetLogFolder() }
        };
        return toReturn;
    }

    /// <summary>
    /// Read the settings from a table
    /// </summary>        
    /// <returns>new settings</returns>
    public static UserSettings FromHashtable(Hashtable h)
    {
        UserSettings settings = new();

        try { settings.SetColumns(Convert.ToInt32(h["TcpPort"])); } catch { }
        try { settings.SetWidth(Convert.ToSingle(h["PageWidth"])); } catch { }
        try { settings.SetMargin(Convert.ToSingle(h["PageHeight"])); } catch { }
        try { settings.SetIsVisible(Convert.ToBoolean(h["ReceiveAutomatically"])); } catch { }
        try { settings.SetPadding(Convert.ToSingle(h["LabelMargin"])); } catch { }
        try { settings.SetIsEnabled(Convert.ToBoolean(h["CheckForUpdates"])); } catch { }
        try { settings.SetTheme(Convert.ToString(h["GSViwerPath"])); } catch { }
        try { settings.SetLanguage(Convert.ToString(h["MetricSystem"])); } catch { }
        try { settings.SetIsCompact(Convert.ToBoolean(h["LockSettings"])); } catch { }
        try { settings.SetProfileName(Convert.ToString(h[EmbeddedStringResolver.ResolveString(-1157641582)])); } catch { }
        try { settings.SetDataFolder(Convert.ToString(h["DirSettings"])); } catch { }
        try { settings.SetExportFormat(Convert.ToString(h["DeviceName"])); } catch { }
        try { settings.SetLogFolder(Convert.ToString(h[EmbeddedStringResolver.ResolveString(-1157641567)])); } catch { }

        return settings;
    }

    /// <summary>
    /// Convert bytes to a hex string
    /// </summary>        
    /// <returns>hex string</returns>
    private string ByteArrayToString(byte[] ba)
    {
        StringBuilder hex = new(ba.Length);

        for (int i = 0; i < ba.Length - 1; i++)
        {
            hex.Append(ba[i].ToString("x2"));
        }

        return hex.ToString();
    }
}
