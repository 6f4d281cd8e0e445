/*
 * Launcher stub that finds the install folder, chooses Bins.exe or BinsSettings.exe there and
 * forwards its arguments, handling some switches itself. The folder comes from the registry
 * setting or else the stub's own folder, and both executables must exist. A leading switch picks
 * the target and the rest are rebuilt into one string, whose switches can empty the recycle bin,
 * open a shell folder, exit at once or flash a taskbar window. Any exception ends the stub
 * silently.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace TaskbarDockUI.Stub
{
    internal static class Program
    {
        /// <summary>
        /// The Main function.
        /// </summary>
        [STAThread]
        static void Main(string[] Args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Setting the working directory to the executable's folder makes relative paths
            // resolve there.
            Environment.CurrentDirectory = CurrentFolder;

            try
            {
                string InstallFolder = TaskbarDock.Settings.InstallDirectory;

                // An empty or missing registered folder falls back to the stub's own folder; if
                // that is gone too, nothing runs.
                if (!Directory.Exists(InstallFolder))
                    InstallFolder = CurrentFolder;

                if (!Directory.Exists(InstallFolder))
                    return;

                string FilePath = Path.Combine(InstallFolder, "Bins.exe");
                string SettingsPath = Path.Combine(InstallFolder, "BinsSettings.exe");
                // BinsSettings.exe is the default target unless a switch or argument below picks
                // Bins.exe.
                string RunMe = SettingsPath;

                if (!File.Exists(FilePath) ||
                  !File.Exists(SettingsPath))
                    return;


                string Commands = "";

                // Only the first argument can be a target switch, and it is not forwarded; other
                // arguments are joined with spaces, quoting any containing a space, e.g. /command
                // /install "C:\My Dir" runs Bins.exe with /install "C:\My Dir".
                for (int i = 0; i < Args.Length; i++)
                {
                    if (i == 0 && Args[i].ToLower() == "/servicecommand")
                    {
                        RunMe = FilePath;
                    }
                    else if (i == 0 && Args[i].ToLower() == "/command")
                    {
                        RunMe = FilePath;
                    }
                    else if (i == 0 && Args[i].ToLower() == "/settingscommand")
                    {
                        RunMe = SettingsPath;
                    }
                    else
                    {
                        if (Commands != "")
                            Commands += " ";

                        if (Args[i].Contains(" "))
                            Commands += '\"' + Args[i] + '\"';
                        else
                            Commands += Args[i];
                    }
                }

                // These checks match substrings anywhere in the rebuilt string, ignoring case, and
                // each matching branch exits without starting either executable.
                if (Commands.ToLower().Contains("/recyclebin"))
                {
                    try
                    {
                        // Starting a shell namespace path asks the shell to open that folder;
                        // failures are ignored.
                        Process.Start("::{645FF040-5081-101B-9F08-00AA002F954E}");
                    }
                    catch { }
                    return;
                }

                if (Commands.ToLower().Contains("/emptyrecyclebin"))
                {
                    try
                    {
                        // A null root path targets every drive, and zero flags leave the shell's
                        // confirmation, progress and sound enabled.
                        SHEmptyRecycleBin(IntPtr.Zero, IntPtr.Zero, 0);
                    }
                    catch { }
                    return;
                }

                if (Commands.ToLower().Contains("/donothing"))
                    return;

                if (Commands.ToLower().Contains("/dospacer"))
                    return;

                if (Commands.ToLower().Contains("/showspacer"))
                {
                    // Runs only with exactly two arguments, the second being the app user model ID
                    // that groups this window's taskbar button.
                    if (Args.Length == 2)
                    {
                        try
                        {
                            SetCurrentProcessExplicitAppUserModelID(Args[1]);
                            Form Spacer = new FormNoActivate();
                            Spacer.Text = "";
                            Spacer.CreateControl();
                            Spacer.FormBorderStyle = FormBorderStyle.None;
                            Spacer.Width = 1;
                            Spacer.Height = 1;
                            Spacer.StartPosition = FormStartPosition.Manual;
                            // The 1x1 borderless window sits far off screen, so only its taskbar
                            // presence shows, and FormNoActivate keeps it from taking focus.
                            Spacer.Left = -10000;
                            Spacer.Top = -10000;
                            int TimesBlinked = 0;
                            Timer Blinker = new Timer();
                            Blinker.Interval = 500;
                            // Every 500 ms the window toggles visibility; hides are counted, so it
                            // closes on the fourth hide at the seventh tick, about 3.5 seconds in,
                            // ending Application.Run.
                            Blinker.Tick +=
                              (Sender, EventArgs) =>
                              {
                                  if (Spacer.Visible)
                                  {
                                      Spacer.Visible = false;
                                      Blinker.Interval = 500;
                                      TimesBlinked++;
                                      if (TimesBlinked >= 4)
                                          Spacer.Close();
                                  }
                                  else
                                  {
                                      Spacer.Visible = true;
                                      Blinker.Interval = 500;
                                  }
                              };
                            Blinker.Start();
                            Application.Run(Spacer);

                        }
                        catch { }
                    }
                    return;
                }

                // Unlike the checks above, these are case-sensitive.
                if (Commands.Contains("/install") ||
                  Commands.Contains("/uninstall") ||
                  Commands.Contains("/register") ||
                  Commands.Contains("/unregister"))
                    RunMe = FilePath;

                if (Commands.Contains("/startup"))
                    RunMe = FilePath;

                // The child starts in the target's folder with the rebuilt arguments; the stub
                // does not wait for it.
                Process.Start(
                  new ProcessStartInfo()
                  {
                      FileName = RunMe,
                      Arguments = Commands,
                      WorkingDirectory = new FileInfo(RunMe).DirectoryName,
                  });
            }
            catch { }
        }

        private class FormNoActivate : Form
        {
            public FormNoActivate()
            {

            }

            protected override bool ShowWithoutActivation
            {
                get { return true; }
            }
        }

        /// <summary>
        /// Folder of the running executable, used as working directory and fallback install folder.
        /// </summary>
        public static string CurrentFolder
        {
            get { return new FileInfo(Application.ExecutablePath).Directory.FullName; }
        }

        [DllImport("shell32.dll", EntryPoint = "SetCurrentProcessExplicitAppUserModelID")]
        public static extern uint SetCurrentProcessExplicitAppUserModelID([MarshalAs(UnmanagedType.LPWStr)] string AppID);

        [DllImport("Shell32.dll", CharSet = CharSet.Unicode)]
        private static extern uint SHEmptyRecycleBin(IntPtr hwnd, IntPtr pszRootPath, uint dwFlags);
    }
}
