using System;
using Microsoft.Win32;

namespace RenvaVex.Common
{
    /// <summary>
    /// Utility methods and extensions for the Windows Registry.
    /// </summary>
    public static class RegistryUtils
    {
        #region Methods (General, Registry)

        /// <summary>
        /// Gets a registry key.
        /// </summary>
        /// <param name="BaseKey">The root level of a key to get.</param>
        /// <param name="SubKey">The path of a key to get.</param>
        /// <param name="CreateIfMissing">If the key does not currently exist, if it should be created.</param>
        /// <param name="WriteAccessNeeded">If write access is needed on the key.</param>
        /// <returns>The registry key, or null on error.</returns>
        private static RegistryKey GetKey(RegistryKey BaseKey, string SubKey, bool CreateIfMissing, bool WriteAccessNeeded)
        {
            // A null SubKey throws here. A blank or whitespace-only path returns null instead of
            // opening the base key itself, so callers treat it like a missing key.
            SubKey = SubKey.Trim();
            if (0 == SubKey.Length)
                return null;

            // Only one trailing backslash is dropped: @"A\B\" becomes @"A\B", but @"A\B\\" keeps
            // one.
            if (SubKey.EndsWith(@"\"))
                SubKey = SubKey.Substring(0, SubKey.Length - 1);

            // Creating makes any missing levels of the path, while opening returns null when the
            // key does not exist. Access failures surface as exceptions, not null. Either way the
            // caller owns the returned key and must dispose it.
            if (CreateIfMissing)
                return BaseKey.CreateSubKey(SubKey, WriteAccessNeeded ? RegistryKeyPermissionCheck.ReadWriteSubTree : RegistryKeyPermissionCheck.ReadSubTree);
            else
                return BaseKey.OpenSubKey(SubKey, WriteAccessNeeded ? RegistryKeyPermissionCheck.ReadWriteSubTree : RegistryKeyPermissionCheck.Default);
        }

        /// <summary>
        /// Deletes a value of a key.
        /// </summary>
        /// <param name="SubKey">The key, in which the setting is placed.</param>
        /// <param name="ValueName">The name of the setting.</param>
        /// <param name="BaseKey">The registry's root key.</param>
        private static void DeleteValue(string SubKey, string ValueName, RegistryKey BaseKey)
        {
            // A missing key is not an error: nothing is deleted. Opening for write can still throw
            // when the caller lacks rights.
            using (RegistryKey key = GetKey(BaseKey, SubKey, false, true))
            {
                if (key == null)
                    return;

                // Passing false makes a missing value a silent no-op instead of an
                // ArgumentException.
                key.DeleteValue(ValueName, false);
            }
        }

        /// <summary>
        /// Deletes a value of a key in the Current User root folder.
        /// </summary>
        /// <param name="SubKey">The key, in which the setting is placed.</param>
        /// <param name="ValueName">The name of the setting.</param>
        public static void DeleteValueCU(string SubKey, string ValueName)
        {
            DeleteValue(SubKey, ValueName, Registry.CurrentUser);
        }

        /// <summary>
        /// Deletes a value of a key in the Local Machine root folder.
        /// </summary>
        /// <param name="SubKey">The key, in which the setting is placed.</param>
        /// <param name="ValueName">The name of the setting.</param>
        public static void DeleteValueLM(string SubKey, string ValueName)
        {
            DeleteValue(SubKey, ValueName, Registry.LocalMachine);
        }

        /// <summary>
        /// Deletes a key, and all of its contents.
        /// </summary>
        /// <param name="KeyName">The name of the subkey.</param>
        /// <param name="SubKey">The key, in which the subkey is.</param>
        /// <param name="BaseKey">The registry's root key.</param>
        public static void DeleteKey(string KeyName, string SubKey, RegistryKey BaseKey)
        {
            // An empty name deletes nothing; a null name throws.
            if (0 == KeyName.Length)
                return;

            using (RegistryKey key = GetKey(BaseKey, SubKey, false, true))
            {
                if (key == null)
                    return;

                // Removes the sub-key and everything below it. A missing parent returns quietly,
                // but a missing sub-key under an existing parent makes DeleteSubKeyTree throw
                // ArgumentException.
                key.DeleteSubKeyTree(KeyName);
            }
        }

        /// <summary>
        /// Deletes a key, and all of its contents, in the Current User root folder.
        /// </summary>
        /// <param name="KeyName">The name of the subkey.</param>
        /// <param name="SubKey">The key, in which the subkey is.</param>
        public static void DeleteKeyCU(string SubKey, string KeyName)
        {
            // The first argument is the parent path below HKEY_CURRENT_USER and the second the
            // name of the key to delete, so call it as (parent, key to delete).
            DeleteKey(KeyName, SubKey, Registry.CurrentUser);
        }

        /// <summary>
        /// Deletes a key, and all of its contents, in the Local Machine root folder.
        /// </summary>
        /// <param name="KeyName">The name of the subkey.</param>
        /// <param name="SubKey">The key, in which the subkey is.</param>
        public static void DeleteKeyLM(string SubKey, string KeyName)
        {
            // As in DeleteKeyCU, the first argument is the parent path, here below
            // HKEY_LOCAL_MACHINE, and the second the key to delete.
            DeleteKey(KeyName, SubKey, Registry.LocalMachine);
        }

        /// <summary>
        /// Saves a value to the registry.
        /// </summary>
        /// <param name="SubKey">The key, in which to save the value.</param>
        /// <param name="ValueName">The name of the setting.</param>
        /// <param name="Value">The value to save.</param>
        /// <param name="BaseKey">The registry's root key.</param>
        public static void Save(string SubKey, string ValueName, object Value, RegistryKey BaseKey)
        {
            // Access and argument errors from creating the key or writing the value reach the
            // caller. Only a blank SubKey makes the save silently do nothing.
            // Creation is always requested, so any missing keys along the path are made before
            // writing.
            using (RegistryKey key = GetKey(BaseKey, SubKey, true, true))
            {
                if (key == null)
                    return;

                // The value kind follows the .NET type: string gives REG_SZ, string[]
                // REG_MULTI_SZ, byte[] REG_BINARY and int REG_DWORD. An existing value of any
                // kind is overwritten; a null Value throws.
                key.SetValue(ValueName, Value);
            }
        }

        /// <summary>
        /// Saves a string value to the Current User folder, if possible.
        /// </summary>
        /// <param name="SubKey">The key, in which to save the value.</param>
        /// <param name="ValueName">The name of the setting.</param>
        /// <param name="Value">The value to save.</param>
        public static void SaveCU(string SubKey, string ValueName, string Value)
        {
            Save(SubKey, ValueName, Value, Registry.CurrentUser);
        }

        /// <summary>
        /// Saves a string value to the Local Machine folder, if possible.
        /// </summary>
        /// <param name="SubKey">The key, in which to save the value.</param>
        /// <param name="ValueName">The name of the setting.</param>
        /// <param name="Value">The value to save.</param>
        public static void SaveLM(string SubKey, string ValueName, string Value)
        {
            Save(SubKey, ValueName, Value, Registry.LocalMachine);
        }

        /// <summary>
        /// Saves a string array value to the Current User folder, if possible.
        /// </summary>
        /// <param name="SubKey">The key, in which to save the value.</param>
        /// <param name="ValueName">The name of the setting.</param>
        /// <param name="Value">The value to save.</param>
        public static void SaveCU(string SubKey, string ValueName, string[] Value)
        {
            Save(SubKey, ValueName, Value, Registry.CurrentUser);
        }

        /// <summary>
        /// Saves a string array value to the Local Machine folder, if possible.
        /// </summary>
        /// <param name="SubKey">The key, in which to save the value.</param>
        /// <param name="ValueName">The name of the setting.</param>
        /// <param name="Value">The value to save.</param>
        public static void SaveLM(string SubKey, string ValueName, string[] Value)
        {
            Save(SubKey, ValueName, Value, Registry.LocalMachine);
        }

        /// <summary>
        /// Saves a byte array value to the Current User folder, if possible.
        /// </summary>
        /// <param name="SubKey">The key, in which to save the value.</param>
        /// <param name="ValueName">The name of the setting.</param>
        /// <param name="Value">The value to save.</param>
        public static void SaveCU(string SubKey, string ValueName, byte[] Value)
        {
            Save(SubKey, ValueName, Value, Registry.CurrentUser);
        }

        /// <summary>
        /// Saves a byte array value to the Local Machine folder, if possible.
        /// </summary>
        /// <param name="SubKey">The key, in which to save the value.</param>
        /// <param name="ValueName">The name of the setting.</param>
        /// <param name="Value">The value to save.</param>
        public static void SaveLM(string SubKey, string ValueName, byte[] Value)
        {
            Save(SubKey, ValueName, Value, Registry.LocalMachine);
        }

        /// <summary>
        /// Saves an integer array value to the Current User folder, if possible.
        /// </summary>
        /// <param name="SubKey">The key, in which to save the value.</param>
        /// <param name="ValueName">The name of the setting.</param>
        /// <param name="Value">The value to save.</param>
        public static void SaveCU(string SubKey, string ValueName, int[] Value)
        {
            // Stored as REG_BINARY, four bytes per element in the machine's byte order. On a
            // little-endian machine {1, 2} becomes the eight bytes 01 00 00 00 02 00 00 00. It
            // must be read back with the int[] loaders.
            Save(SubKey, ValueName, IntArrayToByteArray(Value), Registry.CurrentUser);
        }

        /// <summary>
        /// Saves an integer array value to the Local Machine folder, if possible.
        /// </summary>
        /// <param name="SubKey">The key, in which to save the value.</param>
        /// <param name="ValueName">The name of the setting.</param>
        /// <param name="Value">The value to save.</param>
        public static void SaveLM(string SubKey, string ValueName, int[] Value)
        {
            Save(SubKey, ValueName, IntArrayToByteArray(Value), Registry.LocalMachine);
        }

        /// <summary>
        /// Saves an integer value to the Current User folder, if possible.
        /// </summary>
        /// <param name="SubKey">The key, in which to save the value.</param>
        /// <param name="ValueName">The name of the setting.</param>
        /// <param name="Value">The value to save.</param>
        public static void SaveCU(string SubKey, string ValueName, int Value)
        {
            Save(SubKey, ValueName, Value, Registry.CurrentUser);
        }

        /// <summary>
        /// Saves an integer value to the Local Machine folder, if possible.
        /// </summary>
        /// <param name="SubKey">The key, in which to save the value.</param>
        /// <param name="ValueName">The name of the setting.</param>
        /// <param name="Value">The value to save.</param>
        public static void SaveLM(string SubKey, string ValueName, int Value)
        {
            Save(SubKey, ValueName, Value, Registry.LocalMachine);
        }

        /// <summary>
        /// Saves a boolean value to the Current User folder, if possible.
        /// </summary>
        /// <param name="SubKey">The key, in which to save the value.</param>
        /// <param name="ValueName">The name of the setting.</param>
        /// <param name="Value">The value to save.</param>
        public static void SaveCU(string SubKey, string ValueName, bool Value)
        {
            // Booleans are stored as the strings "1" and "0", not as a DWORD, so they must be read
            // back with the bool loaders; the int loaders would fail the cast.
            Save(SubKey, ValueName, Value ? "1" : "0", Registry.CurrentUser);
        }

        /// <summary>
        /// Saves a boolean value to the Local Machine folder, if possible.
        /// </summary>
        /// <param name="SubKey">The key, in which to save the value.</param>
        /// <param name="ValueName">The name of the setting.</param>
        /// <param name="Value">The value to save.</param>
        public static void SaveLM(string SubKey, string ValueName, bool Value)
        {
            // Stored as the string "1" or "0", the same as in SaveCU.
            Save(SubKey, ValueName, Value ? "1" : "0", Registry.LocalMachine);
        }

        /// <summary>
        /// Loads a value from the registry.
        /// </summary>
        /// <param name="SubKey">The key, in which to save the value.</param>
        /// <param name="ValueName">The name of the setting.</param>
        /// <param name="DefaultValue">A default value to use if no value is loaded.</param>
        /// <param name="BaseKey">The registry's root key.</param>
        /// <returns>The loaded value.</returns>
        public static object Load(string SubKey, string ValueName, object DefaultValue, RegistryKey BaseKey)
        {
            // Opens read-only and never creates a key; a missing key falls back to DefaultValue.
            using (RegistryKey key = GetKey(BaseKey, SubKey, false, false))
            {
                if (key == null)
                    return DefaultValue;

                // GetValue returns DefaultValue when the value is absent and expands environment
                // variables in REG_EXPAND_SZ strings. The null check below covers a null
                // DefaultValue.
                object obj = key.GetValue(ValueName, DefaultValue);
                if (obj == null)
                    return DefaultValue;
                else
                    return obj;
            }
        }

        /// <summary>
        /// Loads a string value from the Current User folder.
        /// </summary>
        /// <param name="SubKey">The key, in which to save the value.</param>
        /// <param name="ValueName">The name of the setting.</param>
        /// <returns>The loaded value.</returns>
        public static string LoadCU(string SubKey, string ValueName)
        {
            // A missing key or value gives an empty string. A value stored as another kind, such
            // as a DWORD, makes the cast throw InvalidCastException.
            return (string)Load(SubKey, ValueName, "", Registry.CurrentUser);
        }

        /// <summary>
        /// Loads a string value from the Local Machine folder.
        /// </summary>
        /// <param name="SubKey">The key, in which to save the value.</param>
        /// <param name="ValueName">The name of the setting.</param>
        /// <returns>The loaded value.</returns>
        public static string LoadLM(string SubKey, string ValueName)
        {
            return (string)Load(SubKey, ValueName, "", Registry.LocalMachine);
        }

        /// <summary>
        /// Loads a string value from the Current User folder.
        /// </summary>
        /// <param name="SubKey">The key, in which to save the value.</param>
        /// <param name="ValueName">The name of the setting.</param>
        /// <param name="DefaultValue">The default value to use if nothing is loaded.</param>
        /// <returns>The loaded value.</returns>
        public static string LoadCU(string SubKey, string ValueName, string DefaultValue)
        {
            return (string)Load(SubKey, ValueName, DefaultValue, Registry.CurrentUser);
        }

        /// <summary>
        /// Loads a string value from the Local Machine folder.
        /// </summary>
        /// <param name="SubKey">The key, in which to save the value.</param>
        /// <param name="ValueName">The name of the setting.</param>
        /// <param name="DefaultValue">The default value to use if nothing is loaded.</param>
        /// <returns>The loaded value.</returns>
        public static string LoadLM(string SubKey, string ValueName, string DefaultValue)
        {
            return (string)Load(SubKey, ValueName, DefaultValue, Registry.LocalMachine);
        }

        /// <summary>
        /// Loads a string array value from the Current User folder.
        /// </summary>
        /// <param name="SubKey">The key, in which to save the value.</param>
        /// <param name="ValueName">The name of the setting.</param>
        /// <param name="DefaultValue">The default value to use if nothing is loaded.</param>
        /// <returns>The loaded value.</returns>
        public static string[] LoadCU(string SubKey, string ValueName, string[] DefaultValue)
        {
            // Only REG_MULTI_SZ values cast to string[]; any other kind throws. A null default
            // comes back as null when nothing is stored.
            return (string[])Load(SubKey, ValueName, DefaultValue, Registry.CurrentUser);
        }

        /// <summary>
        /// Loads a string array value from the Local Machine folder.
        /// </summary>
        /// <param name="SubKey">The key, in which to save the value.</param>
        /// <param name="ValueName">The name of the setting.</param>
        /// <param name="DefaultValue">The default value to use if nothing is loaded.</param>
        /// <returns>The loaded value.</returns>
        public static string[] LoadLM(string SubKey, string ValueName, string[] DefaultValue)
        {
            return (string[])Load(SubKey, ValueName, DefaultValue, Registry.LocalMachine);
        }

        /// <summary>
        /// Loads a byte array value from the Current User folder.
        /// </summary>
        /// <param name="SubKey">The key, in which to save the value.</param>
        /// <param name="ValueName">The name of the setting.</param>
        /// <param name="DefaultValue">The default value to use if nothing is loaded.</param>
        /// <returns>The loaded value.</returns>
        public static byte[] LoadCU(string SubKey, string ValueName, byte[] DefaultValue)
        {
            // Only REG_BINARY values cast to byte[]; any other kind throws.
            return (byte[])Load(SubKey, ValueName, DefaultValue, Registry.CurrentUser);
        }

        /// <summary>
        /// Loads a byte array value from the Local Machine folder.
        /// </summary>
        /// <param name="SubKey">The key, in which to save the value.</param>
        /// <param name="ValueName">The name of the setting.</param>
        /// <param name="DefaultValue">The default value to use if nothing is loaded.</param>
        /// <returns>The loaded value.</returns>
        public static byte[] LoadLM(string SubKey, string ValueName, byte[] DefaultValue)
        {
            return (byte[])Load(SubKey, ValueName, DefaultValue, Registry.LocalMachine);
        }

        /// <summary>
        /// Loads an integer array value from the Current User folder.
        /// </summary>
        /// <param name="SubKey">The key, in which to save the value.</param>
        /// <param name="ValueName">The name of the setting.</param>
        /// <param name="DefaultValue">The default value to use if nothing is loaded.</param>
        /// <returns>The loaded value.</returns>
        public static int[] LoadCU(string SubKey, string ValueName, int[] DefaultValue)
        {
            // The default is turned into bytes first so that a stored value and the default both
            // pass through ByteArrayToIntArray. A null default throws, and so does a stored binary
            // value whose length isn't a multiple of four.
            return ByteArrayToIntArray((byte[])Load(SubKey, ValueName, IntArrayToByteArray(DefaultValue), Registry.CurrentUser));
        }

        /// <summary>
        /// Loads an integer array value from the Local Machine folder.
        /// </summary>
        /// <param name="SubKey">The key, in which to save the value.</param>
        /// <param name="ValueName">The name of the setting.</param>
        /// <param name="DefaultValue">The default value to use if nothing is loaded.</param>
        /// <returns>The loaded value.</returns>
        public static int[] LoadLM(string SubKey, string ValueName, int[] DefaultValue)
        {
            return ByteArrayToIntArray((byte[])Load(SubKey, ValueName, IntArrayToByteArray(DefaultValue), Registry.LocalMachine));
        }

        /// <summary>
        /// Loads an integer value from the Current User folder.
        /// </summary>
        /// <param name="SubKey">The key, in which to save the value.</param>
        /// <param name="ValueName">The name of the setting.</param>
        /// <param name="DefaultValue">The default value to use if nothing is loaded.</param>
        /// <returns>The loaded value.</returns>
        public static int LoadCU(string SubKey, string ValueName, int DefaultValue)
        {
            // Unboxing to int only succeeds for REG_DWORD values; a QWORD or string value throws
            // InvalidCastException.
            return (int)Load(SubKey, ValueName, DefaultValue, Registry.CurrentUser);
        }

        /// <summary>
        /// Loads an integer value from the Local Machine folder.
        /// </summary>
        /// <param name="SubKey">The key, in which to save the value.</param>
        /// <param name="ValueName">The name of the setting.</param>
        /// <param name="DefaultValue">The default value to use if nothing is loaded.</param>
        /// <returns>The loaded value.</returns>
        public static int LoadLM(string SubKey, string ValueName, int DefaultValue)
        {
            return (int)Load(SubKey, ValueName, DefaultValue, Registry.LocalMachine);
        }

        /// <summary>
        /// Loads a boolean value from the Current User folder.
        /// </summary>
        /// <param name="SubKey">The key, in which to save the value.</param>
        /// <param name="ValueName">The name of the setting.</param>
        /// <param name="DefaultValue">The default value to use if nothing is loaded.</param>
        /// <returns>The loaded value.</returns>
        public static bool LoadCU(string SubKey, string ValueName, bool DefaultValue)
        {
            // True only for the exact string "1"; anything else, such as "true", reads as false. A
            // non-string value such as a DWORD makes the cast throw InvalidCastException.
            return "1" == (string)Load(SubKey, ValueName, DefaultValue ? "1" : "0", Registry.CurrentUser);
        }

        /// <summary>
        /// Loads a boolean value from the Local Machine folder.
        /// </summary>
        /// <param name="SubKey">The key, in which to save the value.</param>
        /// <param name="ValueName">The name of the setting.</param>
        /// <param name="DefaultValue">The default value to use if nothing is loaded.</param>
        /// <returns>The loaded value.</returns>
        public static bool LoadLM(string SubKey, string ValueName, bool DefaultValue)
        {
            // Same rule as the HKEY_CURRENT_USER overload: only the string "1" is true.
            return "1" == (string)Load(SubKey, ValueName, DefaultValue ? "1" : "0", Registry.LocalMachine);
        }

        /// <summary>
        /// Changes an integer array to a byte array
        /// </summary>
        /// <param name="ArrayConvert">The integer array to convert.</param>
        /// <returns>The converted array.</returns>
        private static byte[] IntArrayToByteArray(int[] ArrayConvert)
        {
            // Buffer.BlockCopy counts bytes, not elements, hence Length * 4. An empty array gives
            // a zero-length binary value; a null array throws.
            int ByteCount = ArrayConvert.Length * 4;
            byte[] NewArray = new byte[ByteCount];
            Buffer.BlockCopy(ArrayConvert, 0, NewArray, 0, ByteCount);
            return NewArray;
        }

        /// <summary>
        /// Changes a byte array to an integer array.
        /// </summary>
        /// <param name="ArrayConvert">The byte array to convert.</param>
        /// <returns>The converted array.</returns>
        private static int[] ByteArrayToIntArray(byte[] ArrayConvert)
        {
            int ByteCount = ArrayConvert.Length;
            // Integer division drops a remainder, but BlockCopy still copies all ByteCount bytes,
            // so a length that isn't a multiple of 4 throws ArgumentException. For example, 6
            // bytes allocate int[1] (4 bytes) yet ask to copy 6, while 8 bytes give int[2].
            int[] NewArray = new int[ByteCount / 4];
            Buffer.BlockCopy(ArrayConvert, 0, NewArray, 0, ByteCount);
            return NewArray;
        }
        #endregion
    }
}
