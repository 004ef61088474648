/*
 * Renders raw EPL data with the Neodynamic EPLPrinter, using settings loaded from UserSettings for
 * each call. One profile writes each rendered label to a file in the data folder. Any other
 * profile renders PNGs and sends them to an installed printer or the default printer. When nothing
 * renders or file writing fails, the original input bytes are saved to a uniquely named temp file
 * and the path is logged. All exceptions are caught and logged, so callers never see a failure.
 * Every literal text comes from EmbeddedStringResolver ids.
 */
using Neodynamic.SDK.EPLPrinter;
using Neodynamic.SDK.EPLPrinter.Printing;
using System;
using System.Collections.Generic;
using System.IO;
using Serilog;
using System.Runtime.InteropServices;

internal sealed class LabelPrinter
{
    [ByteValue(1)]
    internal static void PrintLabel(byte[] data)
    {
        try{
            // Settings are reloaded on every job, so changes apply to the next print.
            UserSettings configSettings=UserSettings.Load();
            EPLPrinter eplPrinter;
            // If the stored data is blank, both constructor arguments stay empty.
            string outputFormat=string.Empty; 
            string labelSettings=configSettings.ReadStoredData();

            if(!string.IsNullOrWhiteSpace(labelSettings))
            {
                int index=labelSettings.IndexOf('-');
                // Only a dash after position 0 splits the string. For example, "AB-XYZ" gives a
                // resolved prefix plus "AB", and "XYZ". Otherwise the prefix is joined to the
                // machine id and the whole string is kept.
                if(index>0)
                {
                    outputFormat=EmbeddedStringResolver.ResolveString(-1157643164)+labelSettings.Substring(0,index);
                    labelSettings=labelSettings.Substring(index+1);
                }
                else
                {
                    outputFormat=EmbeddedStringResolver.ResolveString(-1157643112)+configSettings.ComputeMachineId();
                }
            }

            // The printer is built outside the inner try, so if the constructor throws, Dispose is
            // skipped and the outer catch logs the error.
            eplPrinter = new EPLPrinter(outputFormat, labelSettings);

            try
            {
                eplPrinter.AntiAlias = configSettings.GetAntiAlias();
                eplPrinter.Dpi = configSettings.GetDpi();
                eplPrinter.ForceLabelHeight = configSettings.GetForceLabelHeight();
                eplPrinter.ForceLabelWidth = configSettings.GetForceLabelWidth();
                eplPrinter.LabelBackColor = configSettings.GetLabelBackColor();
                // These values are multiplied by Dpi, so Dpi must be set first. For example, 4
                // times 203 gives 812.
                eplPrinter.LabelHeight = configSettings.GetLabelHeight() * eplPrinter.Dpi;
                eplPrinter.LabelWidth = configSettings.GetLabelWidth() * eplPrinter.Dpi;
                eplPrinter.RibbonColor = configSettings.GetRibbonColor();

                // The profile name chooses between saving to files and printing.
                if (configSettings.GetProfileName() == EmbeddedStringResolver.ResolveString(-1157643099))
                {
                    // Enum.Parse throws on an unknown format name, and the outer catch handles it.
                    eplPrinter.RenderOutputFormat = (RenderOutputFormat)Enum.Parse(typeof(RenderOutputFormat), configSettings.GetOutputFormat());
                    List<byte[]> epl_labels = eplPrinter.ProcessCommands(data, false);

                    if (epl_labels != null && epl_labels.Count > 0)
                    {
                        string file_base_dir = configSettings.GetDataFolder();
                        if (!Directory.Exists(file_base_dir))
                        {
                            Directory.CreateDirectory(file_base_dir);
                        }

                        try
                        {
                            // Indices are zero-padded to the digit count of the label total: 12
                            // labels give indices "00" to "11". The extension is the render format
                            // in lower case.
                            int indexWidth = epl_labels.Count.ToString().Length;
                            string theOutFile = null;
                            for (int i = 0; i < epl_labels.Count; i++)
                            {
                                theOutFile = Path.Combine(file_base_dir, EmbeddedStringResolver.ResolveString(-1157643049) + DateTime.Now.Ticks + EmbeddedStringResolver.ResolveString(-1157643254) + i.ToString().PadLeft(indexWidth, '0') + EmbeddedStringResolver.ResolveString(-1157643068) + eplPrinter.RenderOutputFormat.ToString().ToLower());
                                File.WriteAllBytes(theOutFile, epl_labels[i]);
                                Notifier.ShowNotification(Program.AppName, EmbeddedStringResolver.ResolveString(-1157643060) + theOutFile, true);
                            }
                        }
                        catch (Exception ex_1) //Recupero el archivo de entrada original, para poder evaluar que sucedio.
                        {
                            string backup_file;

                            backup_file = Path.Combine(Path.GetTempPath(), Program.AppName + EmbeddedStringResolver.ResolveString(-1157642736) + Guid.NewGuid().ToString(EmbeddedStringResolver.ResolveString(-1157643015)) + EmbeddedStringResolver.ResolveString(-1157643039));
                            File.WriteAllBytes(backup_file, data);

                            Log.Error($"{EmbeddedStringResolver.ResolveString(-1157642988)}{ex_1.Message}{EmbeddedStringResolver.ResolveString(-1157643005)}{ex_1.StackTrace}{EmbeddedStringResolver.ResolveString(-1157642955)}{backup_file}");

                            Notifier.ShowNotification(Program.AppName, EmbeddedStringResolver.ResolveString(-1157642923), false);
                        }
                    }
                    else
                    {
                        // Nothing was rendered, so the input is kept for inspection in the same
                        // way.
                        string backup_file;

                        backup_file = Path.Combine(Path.GetTempPath(), Program.AppName + EmbeddedStringResolver.ResolveString(-1157642736) + Guid.NewGuid().ToString(EmbeddedStringResolver.ResolveString(-1157643015)) + EmbeddedStringResolver.ResolveString(-1157643039));
                        File.WriteAllBytes(backup_file, data);
                        Log.Error(EmbeddedStringResolver.ResolveString(-1157642892) + backup_file);

                        Notifier.ShowNotification(Program.AppName, EmbeddedStringResolver.ResolveString(-1157642797), false);
                    }
                }
                else
                {
                    eplPrinter.RenderOutputFormat = RenderOutputFormat.PNG;
                    List<byte[]> epl_labels = eplPrinter.ProcessCommands(data, false);
                    if (epl_labels != null && epl_labels.Count > 0)
                    {
                        try
                        {
                            var printers = Neodynamic.SDK.EPLPrinter.Printing.Utils.GetInstalledPrinters();
                            // The value from GetLogFolder is used as the printer name. A name
                            // missing from the installed printers falls back to the resolved value
                            // that means the default printer.
                            var printerSelected=configSettings.GetLogFolder();

                            if (printerSelected != EmbeddedStringResolver.ResolveString(-1157643757))
                            {
                                bool found = false;
                                foreach (var printer in printers)
                                {
                                    if (configSettings.GetLogFolder() == printer)
                                    {
                                        found = true;
                                        break;
                                    }
                                }

                                if (!found) printerSelected = EmbeddedStringResolver.ResolveString(-1157643757);
                            }

                            PrinterSettings printer_settings = new Neodynamic.SDK.EPLPrinter.Printing.PrinterSettings();

                            // Only a named printer sets the driver communication type; the default
                            // printer keeps the library's settings.
                            printer_settings.UseDefaultPrinter = (printerSelected == EmbeddedStringResolver.ResolveString(-1157643757));
                            if(!printer_settings.UseDefaultPrinter)
                            {
                                printer_settings.PrinterName=printerSelected;
                                printer_settings.Communication.CommunicationType=Neodynamic.SDK.EPLPrinter.Printing.CommunicationType.PrinterDriver;
                            }
                            
                            using (WindowsPrintJob wj = new WindowsPrintJob(printer_settings))
                            {
                                wj.PrintImage(epl_labels, 1, string.Empty, -1d, -1d);
                            }
                            
                        }
                        catch (Exception ex_2)
                        {
                            Log.Error(EmbeddedStringResolver.ResolveString(-1157643775) + ex_2.Message + EmbeddedStringResolver.ResolveString(-1157643005) + ex_2.StackTrace);
                        }
                    }
                    else
                    {
                        string backup_file1;

                        backup_file1 = Path.Combine(Path.GetTempPath(), Program.AppName + EmbeddedStringResolver.ResolveString(-1157642736) + Guid.NewGuid().ToString(EmbeddedStringResolver.ResolveString(-1157643015)) + EmbeddedStringResolver.ResolveString(-1157643039));
                        File.WriteAllBytes(backup_file1, data);
                        Log.Error(EmbeddedStringResolver.ResolveString(-1157643716) + backup_file1);

                        Notifier.ShowNotification(Program.AppName, EmbeddedStringResolver.ResolveString(-1157642797), false);
                    }
                }
            }
            finally
            {
                // Runs for both the file and print branches, even when they throw.
                eplPrinter.Dispose();
            }
        }
        catch(Exception ex1)
        {
            Log.Error(EmbeddedStringResolver.ResolveString(-1157643617) + ex1.Message + EmbeddedStringResolver.ResolveString(-1157643005) + ex1.StackTrace);
        }
    }
}
