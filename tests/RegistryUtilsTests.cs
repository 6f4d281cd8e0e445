/*
 * Tests RegistryUtils against both CurrentUser and LocalMachine under a test parent key, which
 * Dispose deletes from both hives after each test. Check saves a value of one type, loads it back,
 * then expects the default from a missing name and from a missing key. Other tests fix the stored
 * formats, blank-key saves, value deletion and key deletion.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using RenvaVex.Common;
using Xunit;

namespace TaskbarDock.Tests
{
    public class RegistryUtilsTests : IDisposable
    {
        const string Parent = @"Software\TaskbarDockTests";
        const string Key = Parent + @"\Key";

        public void Dispose()
        {
            // False makes a key that no test created no error.
            Registry.CurrentUser.DeleteSubKeyTree(Parent, false);
            Registry.LocalMachine.DeleteSubKeyTree(Parent, false);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TypedValuesRoundTripAndMissingOnesGiveTheDefault(bool LocalMachine)
        {
            // Each method group converts to the overload whose value type is T.
            Check<string>(LocalMachine, RegistryUtils.SaveCU, RegistryUtils.SaveLM, RegistryUtils.LoadCU, RegistryUtils.LoadLM, "text", "default");
            Check<string[]>(LocalMachine, RegistryUtils.SaveCU, RegistryUtils.SaveLM, RegistryUtils.LoadCU, RegistryUtils.LoadLM, new[] { "a", "b c" }, new string[0]);
            Check<byte[]>(LocalMachine, RegistryUtils.SaveCU, RegistryUtils.SaveLM, RegistryUtils.LoadCU, RegistryUtils.LoadLM, new byte[] { 1, 2, 255 }, new byte[0]);
            Check<int[]>(LocalMachine, RegistryUtils.SaveCU, RegistryUtils.SaveLM, RegistryUtils.LoadCU, RegistryUtils.LoadLM, new[] { 1, -2, int.MaxValue }, new[] { 7 });
            Check<int>(LocalMachine, RegistryUtils.SaveCU, RegistryUtils.SaveLM, RegistryUtils.LoadCU, RegistryUtils.LoadLM, -42, 5);
            Check<bool>(LocalMachine, RegistryUtils.SaveCU, RegistryUtils.SaveLM, RegistryUtils.LoadCU, RegistryUtils.LoadLM, true, false);
        }

        static void Check<T>(bool LocalMachine, Action<string, string, T> SaveCU, Action<string, string, T> SaveLM,
          Func<string, string, T, T> LoadCU, Func<string, string, T, T> LoadLM, T Value, T DefaultValue)
        {
            Func<string, string, T, T> Load = LocalMachine ? LoadLM : LoadCU;
            (LocalMachine ? SaveLM : SaveCU)(Key, typeof(T).Name, Value);
            Assert.Equal(Value, Load(Key, typeof(T).Name, DefaultValue));
            Assert.Equal(DefaultValue, Load(Key, "Missing", DefaultValue));
            // The key is missing, not just the value name.
            Assert.Equal(DefaultValue, Load(Parent + @"\Missing", typeof(T).Name, DefaultValue));
        }

        [Fact]
        public void BoolsAreStoredAsStringsAndIntArraysAsFourBytesAnItem()
        {
            RegistryUtils.SaveCU(Key, "On", true);
            RegistryUtils.SaveLM(Key, "Off", false);
            Assert.Equal("1", RegistryUtils.Load(Key, "On", null, Registry.CurrentUser));
            Assert.Equal("0", RegistryUtils.Load(Key, "Off", null, Registry.LocalMachine));

            RegistryUtils.SaveCU(Key, "Ints", new[] { 1, 0x01020304 });
            // BitConverter uses host byte order, so on a little-endian host 0x01020304 is stored
            // as 04 03 02 01 after 01 00 00 00.
            Assert.Equal(BitConverter.GetBytes(1).Concat(BitConverter.GetBytes(0x01020304)),
              (byte[])RegistryUtils.Load(Key, "Ints", null, Registry.CurrentUser));

            RegistryUtils.SaveCU(Key, "Odd", new byte[6]);
            // Six bytes are not a whole number of four-byte items.
            Assert.Throws<ArgumentException>(() => RegistryUtils.LoadCU(Key, "Odd", new int[0]));
        }

        [Fact]
        public void SaveUnderABlankKeyDoesNothing()
        {
            // Nothing is written at the root of CurrentUser under a blank key name.
            RegistryUtils.SaveCU(" ", "TaskbarDockTestsBlank", "x");
            Assert.Null(Registry.CurrentUser.GetValue("TaskbarDockTestsBlank"));
        }

        [Fact]
        public void DeleteValueRemovesOnlyThatValueAndAMissingOneIsNoError()
        {
            RegistryUtils.SaveCU(Key, "Gone", "x");
            RegistryUtils.SaveCU(Key, "Kept", "y");
            RegistryUtils.DeleteValueCU(Key, "Gone");
            // Deleting the value a second time, when it is already missing, must not throw. LoadCU
            // without a default then gives "".
            RegistryUtils.DeleteValueCU(Key, "Gone");
            Assert.Equal("", RegistryUtils.LoadCU(Key, "Gone"));
            Assert.Equal("y", RegistryUtils.LoadCU(Key, "Kept"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DeleteKeyRemovesTheKeyWithItsContentsAndAMissingOneThrows(bool LocalMachine)
        {
            RegistryKey BaseKey = LocalMachine ? Registry.LocalMachine : Registry.CurrentUser;
            Action<string, string> DeleteKey = LocalMachine ? (Action<string, string>)RegistryUtils.DeleteKeyLM : RegistryUtils.DeleteKeyCU;
            // Creates Key and Key\Child. DeleteKey(Parent, "Key") then removes that whole subtree
            // but keeps Parent, and a second call throws ArgumentException.
            RegistryUtils.Save(Key + @"\Child", "Value", "x", BaseKey);
            DeleteKey(Parent, "Key");
            Assert.Null(BaseKey.OpenSubKey(Key));
            Assert.NotNull(BaseKey.OpenSubKey(Parent));
            Assert.Throws<ArgumentException>(() => DeleteKey(Parent, "Key"));
        }
    }
}
