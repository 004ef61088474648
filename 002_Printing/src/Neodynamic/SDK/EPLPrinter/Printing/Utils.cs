using System;
using System.Diagnostics;
using System.Collections.Generic;

namespace Neodynamic.SDK.EPLPrinter.Printing
{
    /// <summary>
    /// Provides methods to  list installed printers in a Linux/OSX
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// Returns string array with names of all installed printers (LPD: Linux and Mac OS X only)
        /// </summary>
        public static string[] GetInstalledPrinters()
        {
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo();			 
                psi.FileName = "lpstat";
                psi.Arguments = "-a";
                psi.UseShellExecute = false;
                psi.CreateNoWindow = false;
                psi.RedirectStandardOutput = true;

                var proc = new Process();
                proc.StartInfo = psi;

                using (proc)
                {
                    var output = new List<string>();

                    // Each printer name is the text before the first space of its line
                    // ("Name accepting requests since ..."; CUPS names hold no spaces).
                    proc.OutputDataReceived += new DataReceivedEventHandler(delegate(Object sender, DataReceivedEventArgs e)
                    {
                        // Null Data marks the end of the output stream.
                        if (e.Data == null)
                            return;

                        string outLine = e.Data.Substring(0, e.Data.IndexOf(' '));
                        output.Add(outLine);
                    });

                    proc.Start();
                    proc.BeginOutputReadLine();
                    // The parameterless WaitForExit also waits for the asynchronous output
                    // handlers to finish, so the list is complete here.
                    proc.WaitForExit();

                    return output.ToArray();
                }

            }
            catch
            {
                // Any failure, such as lpstat not being available, yields null rather than an
                // empty array.
                return null;
            }
        }
    } // class 

} // namespace
