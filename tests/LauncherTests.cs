using System;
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
        readonly object Found = RegistryUtils.Load(Constants.Registry.Binny_Installation, "InstallDirectory", null, Registry.LocalMachine);

        public void Set(string Value)
        {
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
            if (!VendorFound)
                Registry.LocalMachine.DeleteSubKeyTree(Vendor, false);
        }
    }

    public sealed class LauncherTests : IClassFixture<InstallDirectoryFixture>, IDisposable
    {
        readonly InstallDirectoryFixture InstallDirectory;

        public LauncherTests(InstallDirectoryFixture Fixture)
        {
            InstallDirectory = Fixture;
            InstallDirectory.Set(null);
        }

        public void Dispose()
        {
            InstallDirectory.Set(null);
        }

        [Fact]
        public void InstallDirectoryReadsBackWhatIsSet()
        {
            Assert.Equal("", Settings.InstallDirectory);
            Settings.InstallDirectory = "/opt/bins";
            Assert.Equal("/opt/bins", Settings.InstallDirectory);
        }
    }
}
