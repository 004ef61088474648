using System;
using System.IO;
using Neodynamic.SDK.EPLPrinter;

// Renders an EPL file with the library and writes each returned buffer as a file:
//   RenderLabel <file.epl> <outdir> [FORMAT]   (FORMAT: PNG, JPG, PDF, PCX, GRF, EPL, FP, NV, PCL; default PNG)
static class RenderLabel
{
    static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: RenderLabel <file.epl> <outdir> [FORMAT]");
            return 2;
        }
        var format = args.Length > 2 ? (RenderOutputFormat)Enum.Parse(typeof(RenderOutputFormat), args[2], true) : RenderOutputFormat.PNG;
        Directory.CreateDirectory(args[1]);
        // No licence owner or key: the library runs in evaluation mode.
        using (var printer = new EPLPrinter("", ""))
        {
            printer.RenderOutputFormat = format;
            var buffers = printer.ProcessCommandsFromFile(args[0]);
            string name = Path.GetFileNameWithoutExtension(args[0]);
            for (int i = 0; i < buffers.Count; i++)
            {
                string file = Path.Combine(args[1], name + "-" + (i + 1) + "." + format.ToString().ToLowerInvariant());
                File.WriteAllBytes(file, buffers[i]);
                Console.WriteLine(file);
            }
        }
        return 0;
    }
}
