// Stand-in for Bins.exe and BinsSettings.exe, the product's own programs that the launcher
// starts, and for the shell's Recycle Bin folder. It prints the name that it was started as, its
// working folder and each argument in brackets, and does nothing else.
using System;
using System.IO;
using System.Linq;
using System.Reflection;

internal static class Program
{
    static void Main(string[] Args)
    {
        Console.WriteLine(Path.GetFileName(Assembly.GetEntryAssembly().Location) + " in " +
          Environment.CurrentDirectory + ":" + string.Concat(Args.Select(Arg => " [" + Arg + "]")));
    }
}
