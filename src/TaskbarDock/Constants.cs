/*
 * Builds the registry subkey paths under which the program keeps its settings, tips and setup
 * data, relative to a root key.
 */
using System.IO;

namespace TaskbarDock
{
    public static class Constants
    {
        public static class Registry
        {
            public static readonly string Binny = @"Software\RALDETIXIndustries\Bins";
            /// <summary>
            /// Path.Combine joins with a backslash on Windows, the registry's path separator.
            /// </summary>
            public static readonly string Binny_Settings = Path.Combine(Binny, "Settings");
            public static readonly string Binny_Tips = Path.Combine(Binny, "Tips");
            public static readonly string Binny_Installation = Path.Combine(Binny, "Setup");
        }
    }
}
