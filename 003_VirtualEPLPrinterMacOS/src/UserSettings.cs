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
    float _dpi = 203;
    float _labelWidth = 4;
    float _labelHeight = 6;
    string _ribbonColor = EmbeddedStringResolver.ResolveString(-1157643431);
    string _labelBackColor = EmbeddedStringResolver.ResolveString(-1157643441);
    string _profileName = EmbeddedStringResolver.ResolveString(-1157643099);
    string _outputFormat = EmbeddedStringResolver.ResolveString(-1157643395);
    string _dirPreferences = string.Empty;
    string _logFolder = EmbeddedStringResolver.ResolveString(-1157643757);
    bool _forceLabelWidth;
    bool _antiAlias;
    bool _forceLabelHeight;

    //Accessors
    /// <summary>
    /// TCP port of the printer
    /// </summary>
    public int GetTcpPort() => _tcpPort;

    public void SetTcpPort(int value) => _tcpPort = value;

    /// <summary>
    /// Printer resolution in dots per inch
    /// </summary>
    public float GetDpi() => _dpi;

    public void SetDpi(float value) => _dpi = value;

    /// <summary>
    /// Width of the label in inches
    /// </summary>
    public float GetLabelWidth() => _labelWidth;

    public void SetLabelWidth(float value) => _labelWidth = value;

    /// <summary>
    /// Whether the label width is forced on every label
    /// </summary>
    public bool GetForceLabelWidth() => _forceLabelWidth;

    public void SetForceLabelWidth(bool value) => _forceLabelWidth = value;

    /// <summary>
    /// Height of the label in inches
    /// </summary>
    public float GetLabelHeight() => _labelHeight;

    public void SetLabelHeight(float value) => _labelHeight = value;

    public bool GetForceLabelHeight() => _forceLabelHeight;

    public void SetForceLabelHeight(bool value) => _forceLabelHeight = value;

    /// <summary>
    /// Ribbon (print) colour
    /// </summary>
    public string GetRibbonColor() => _ribbonColor;

    public void SetRibbonColor(string value) => _ribbonColor = value;

    /// <summary>
    /// Label background colour
    /// </summary>
    public string GetLabelBackColor() => _labelBackColor;

    public void SetLabelBackColor(string value) => _labelBackColor = value;

    /// <summary>
    /// Whether labels are rendered with anti-aliasing
    /// </summary>
    public bool GetAntiAlias() => _antiAlias;

    public void SetAntiAlias(bool value) => _antiAlias = value;

    public string GetProfileName() => _profileName;

    public void SetProfileName(string value) => _profileName = value;

    public string GetOutputFormat() => _outputFormat;

    public void SetOutputFormat(string value) => _outputFormat = value;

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
            { "TcpPort", settings.GetTcpPort() },
            { "PageWidth", settings.GetDpi() },
            { "PageHeight", settings.GetLabelWidth() },
            { "LabelMargin", settings.GetLabelHeight() },
            { "ReceiveAutomatically", settings.GetForceLabelWidth() },
            { "GSViwerPath", settings.GetRibbonColor() },
            { "MetricSystem", settings.GetLabelBackColor() },
            { "LockSettings", settings.GetAntiAlias() },
            { "CheckForUpdates", settings.GetForceLabelHeight() },
            { EmbeddedStringResolver.ResolveString(-1157641582), settings.GetProfileName() },
            { "DirSettings", settings.GetDataFolder() },
            { "DeviceName", settings.GetOutputFormat()},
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

        try { settings.SetTcpPort(Convert.ToInt32(h["TcpPort"])); } catch { }
        try { settings.SetDpi(Convert.ToSingle(h["PageWidth"])); } catch { }
        try { settings.SetLabelWidth(Convert.ToSingle(h["PageHeight"])); } catch { }
        try { settings.SetForceLabelWidth(Convert.ToBoolean(h["ReceiveAutomatically"])); } catch { }
        try { settings.SetLabelHeight(Convert.ToSingle(h["LabelMargin"])); } catch { }
        try { settings.SetForceLabelHeight(Convert.ToBoolean(h["CheckForUpdates"])); } catch { }
        try { settings.SetRibbonColor(Convert.ToString(h["GSViwerPath"])); } catch { }
        try { settings.SetLabelBackColor(Convert.ToString(h["MetricSystem"])); } catch { }
        try { settings.SetAntiAlias(Convert.ToBoolean(h["LockSettings"])); } catch { }
        try { settings.SetProfileName(Convert.ToString(h[EmbeddedStringResolver.ResolveString(-1157641582)])); } catch { }
        try { settings.SetDataFolder(Convert.ToString(h["DirSettings"])); } catch { }
        try { settings.SetOutputFormat(Convert.ToString(h["DeviceName"])); } catch { }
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
