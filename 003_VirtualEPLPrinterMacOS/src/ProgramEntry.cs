using System;

static class ProgramEntry
{
    [STAThread]
    static void Main(string[] args)
    {
        Program.Main(args);
    }
}
