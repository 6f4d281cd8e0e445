/*
 * Runs the built launcher under Mono from a fresh copy of the build output folder and compares
 * what it and the program it starts print. InstallDirectoryFixture is shared by every test in the
 * class. When created, it records the machine-wide InstallDirectory value and whether the vendor
 * key existed. When disposed, it writes that value back and removes the vendor key tree if it was
 * absent before. Each test's constructor clears the value and makes a copy folder, which its
 * Dispose deletes. Set flushes the key because the launcher reads the registry in a separate
 * process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using RenvaVex.Common;
using Xunit;

namespace TaskbarDock.Tests
{
    /// <summary>
    /// Clears InstallDirectory for the launcher's tests, and puts back what was found.
    /// </summary>
    public sealed class InstallDirectoryFixture : IDisposable
    {
        const string Vendor = @"Software\RALDETIXIndustries";
        readonly bool VendorFound = Registry.LocalMachine.OpenSubKey(Vendor) != null;
        /// <summary>
        /// Null when the value is missing, so Dispose's Set(null) deletes it again instead of
        /// writing an empty value.
        /// </summary>
        readonly object Found = RegistryUtils.Load(Constants.Registry.Binny_Installation, "InstallDirectory", null, Registry.LocalMachine);

        public void Set(string Value)
        {
            // Null deletes the value, while any other string, including "", is written through
            // Settings.
            if (Value == null)
                RegistryUtils.DeleteValueLM(Constants.Registry.Binny_Installation, "InstallDirectory");
            else
                Settings.InstallDirectory = Value;
            // Mono writes the registry to its files a while later; the launcher reads the files.
            using (RegistryKey Key = Registry.LocalMachine.OpenSubKey(Constants.Registry.Binny_Installation))
                Key?.Flush();
        }

        public void Dispose()
        {
            Set((string)Found);
            // Set may have created the vendor key. The false argument makes a tree that is already
            // gone no error.
            if (!VendorFound)
                Registry.LocalMachine.DeleteSubKeyTree(Vendor, false);
        }
    }

    /// <summary>
    /// Starts the built launcher as a user does, under Mono, from an install folder of its own.
    /// </summary>
    public sealed class LauncherTests : IClassFixture<InstallDirectoryFixture>, IDisposable
    {
        /// <summary>
        /// Comes from an assembly metadata attribute keyed "BinDir". Single throws when there are
        /// zero or several.
        /// </summary>
        static readonly string BinDir = typeof(LauncherTests).Assembly
          .GetCustomAttributes<AssemblyMetadataAttribute>().Single(Item => Item.Key == "BinDir").Value;

        readonly InstallDirectoryFixture InstallDirectory;
        readonly List<string> Folders = new List<string>();
        readonly string Folder;

        public LauncherTests(InstallDirectoryFixture Fixture)
        {
            InstallDirectory = Fixture;
            // Every test starts with no InstallDirectory, so programs are found beside the
            // launcher unless the test sets one.
            InstallDirectory.Set(null);
            Folder = NewInstallFolder();
        }

        public void Dispose()
        {
            Folders.ForEach(Item => Directory.Delete(Item, true));
        }

        string NewInstallFolder()
        {
            // The "N" format gives 32 hex digits without dashes, so each folder name is new.
            string Result = Path.Combine(Path.GetTempPath(), "TaskbarDockTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Result);
            Folders.Add(Result);
            // Copies only the top-level files, not subfolders.
            foreach (string Item in Directory.GetFiles(BinDir))
                File.Copy(Item, Path.Combine(Result, Path.GetFileName(Item)));
            return Result;
        }

        /// <summary>
        /// Returns what the launcher and the program that it started printed, once both ended.
        /// Their trash is the install folder's data/Trash.
        /// </summary>
        string Run(params string[] Args)
        {
            // The launcher path and every argument are wrapped in double quotes and joined by
            // spaces, so "a b" arrives as one argument. For example, Run("/command", "x") gives
            // mono "<Folder>/TaskbarDockUI.Stub.exe" "/command" "x".
            var Info = new ProcessStartInfo("mono", string.Join(" ",
              new[] { Path.Combine(Folder, "TaskbarDockUI.Stub.exe") }.Concat(Args).Select(Arg => '"' + Arg + '"')))
            { UseShellExecute = false, RedirectStandardOutput = true };
            // Points the freedesktop data folder at <Folder>/data, which puts the trash in
            // <Folder>/data/Trash.
            Info.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(Folder, "data");
            using (Process Launcher = Process.Start(Info))
            {
                // Reading starts before any wait so that a full output pipe cannot block the
                // launcher. After 20 seconds without end of output, the launcher is killed and the
                // exit-code check fails.
                var Output = Launcher.StandardOutput.ReadToEndAsync();
                if (!Output.Wait(20000))
                    Launcher.Kill();
                Assert.True(Launcher.WaitForExit(1000), "the launcher did not end");
                Assert.Equal(0, Launcher.ExitCode);
                return Output.Result;
            }
        }

        /// <summary>
        /// Each expected string gets the install folder as {0}. "/COMMAND" is matched regardless of
        /// case and dropped, leaving [a b] [c] for Bins.exe. "/settingscommand" followed by
        /// "/install" goes to Bins.exe. Without a leading switch, all arguments pass through
        /// unchanged.
        /// </summary>
        [Theory]
        [InlineData("BinsSettings.exe in {0}:")]
        [InlineData("BinsSettings.exe in {0}: [x]", "/settingscommand", "x")]
        [InlineData("Bins.exe in {0}: [a b] [c]", "/COMMAND", "a b", "c")]
        [InlineData("Bins.exe in {0}: [/servicecommand]", "/ServiceCommand", "/servicecommand")]
        [InlineData("Bins.exe in {0}: [/install]", "/settingscommand", "/install")]
        [InlineData("Bins.exe in {0}: [x] [/startup]", "x", "/startup")]
        public void TheFirstSwitchAndTheCommandsChooseTheProgram(string Expected, params string[] Args)
        {
            Assert.Equal(string.Format(Expected, Folder) + "\n", Run(Args));
        }

        [Fact]
        public void ProgramsStartFromTheInstallDirectoryElseBesideTheLauncher()
        {
            // A second copy folder set as InstallDirectory makes Bins.exe run there. A path that
            // does not exist falls back to Folder.
            string Other = NewInstallFolder();
            InstallDirectory.Set(Other);
            Assert.Equal("Bins.exe in " + Other + ": [x]\n", Run("/command", "x"));

            InstallDirectory.Set(Path.Combine(Other, "missing"));
            Assert.Equal("Bins.exe in " + Folder + ": [x]\n", Run("/command", "x"));
        }

        [Fact]
        public void NothingStartsWithoutBothProgramsOrWhenToldToDoNothing()
        {
            Assert.Equal("", Run("/donothing"));
            Assert.Equal("", Run("/dospacer"));
            // With BinsSettings.exe removed, even /command starts nothing.
            File.Delete(Path.Combine(Folder, "BinsSettings.exe"));
            Assert.Equal("", Run("/command", "x"));
        }

        [Fact]
        public void InstallDirectoryReadsBackWhatIsSet()
        {
            // The constructor deleted the value, and it reads back as "".
            Assert.Equal("", Settings.InstallDirectory);
            Settings.InstallDirectory = "/opt/bins";
            Assert.Equal("/opt/bins", Settings.InstallDirectory);
        }

        [Fact]
        public void ShowSpacerBlinksUnderTheAppIdThenEnds()
        {
            // With an id, the line is printed and the run takes 3 to 15 seconds. Without one,
            // nothing is printed and it ends within 3 seconds.
            var Clock = Stopwatch.StartNew();
            Assert.Equal("AppUserModelID: My.App\n", Run("/showspacer", "My.App"));
            Assert.InRange(Clock.Elapsed.TotalSeconds, 3, 15);

            Clock.Restart();
            Assert.Equal("", Run("/showspacer"));
            Assert.InRange(Clock.Elapsed.TotalSeconds, 0, 3);
        }

        [Fact]
        public void EmptyRecycleBinEmptiesTheTrash()
        {
            // Builds a trash holding a file, a nested folder and their info entries. Emptying
            // leaves the files and info folders in place but empty.
            string Trash = Path.Combine(Folder, "data", "Trash");
            Directory.CreateDirectory(Path.Combine(Trash, "files", "folder"));
            Directory.CreateDirectory(Path.Combine(Trash, "info"));
            foreach (string Item in new[] { "files/file", "files/folder/inner", "info/file.trashinfo", "info/folder.trashinfo" })
                File.WriteAllText(Path.Combine(Trash, Item), "");

            Assert.Equal("", Run("/emptyrecyclebin"));
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(Trash, "files")));
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(Trash, "info")));
        }

        [Fact]
        public void RecycleBinOpensTheRecycleBinFolder()
        {
            // The started program's name is that string, and it runs in Folder with no arguments.
            Assert.Equal("::{645FF040-5081-101B-9F08-00AA002F954E} in " + Folder + ":\n", Run("/recyclebin"));
        }
    }
}
