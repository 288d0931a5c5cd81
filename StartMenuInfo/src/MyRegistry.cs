/*
 * Wraps Microsoft.Win32 registry calls so that any exception, including one caused by a null key
 * argument, is printed to the console and swallowed. On failure the opening, creating and reading
 * methods return null, GetValueNames returns an empty array, and setting or deleting does nothing.
 * Callers therefore check results for null rather than catching.
 */
using Microsoft.Win32;
using System.Collections.Generic;
using System.Linq;


namespace StartMenuInfo
{
    public class MyRegistry
    {
        /// <summary>
        /// Returns null both when the subkey does not exist and when opening fails, for instance
        /// for lack of write access with writable set.
        /// </summary>
        public static RegistryKey OpenSubKey(RegistryKey regRootKey, string name, bool writable)
        {
            RegistryKey key = null;
            try
            {
                key = regRootKey.OpenSubKey(name, writable);
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }
            return key;
        }
        public static RegistryKey OpenSubKey(RegistryKey regRootKey, string name)
        {
            RegistryKey key = null;
            try
            {
                key = regRootKey.OpenSubKey(name);
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }
            return key;
        }

        /// <summary>
        /// Opens the subkey if present, otherwise creates it; null on failure.
        /// </summary>
        public static RegistryKey CreateSubKey(RegistryKey regRootKey, string subkey)
        {
            RegistryKey key = null;
            try
            {
                key = regRootKey.CreateSubKey(subkey);
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }
            return key;
        }

        /// <summary>
        /// Null for a missing value, as with RegistryKey.GetValue, and also on failure.
        /// </summary>
        public static object GetValue(RegistryKey regRootKey, string name)
        {
            object obj = null;

            try
            {
                obj = regRootKey.GetValue(name);
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }

            return obj;
        }
        /// <summary>
        /// On failure the result is null, not defaultValue.
        /// </summary>
        public static object GetValue(RegistryKey regRootKey, string name, object defaultValue)
        {
            object obj = null;

            try
            {
                obj = regRootKey.GetValue(name, defaultValue);
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }

            return obj;
        }

        /// <summary>
        /// If value cannot be stored as valueKind, the error is only logged and nothing is written.
        /// </summary>
        public static void SetValue(RegistryKey regRootKey, string name, object value, RegistryValueKind valueKind)
        {
            try
            {
                regRootKey.SetValue(name, value, valueKind);
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// The empty list stays in place unless the call succeeds, so failure yields an empty
        /// array, never null.
        /// </summary>
        public static string[] GetValueNames(RegistryKey regSubKey)
        {
            List<string> tempList = new List<string>();
            try
            {
                tempList = regSubKey.GetValueNames().ToList();
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }
            return tempList.ToArray();
        }

        /// <summary>
        /// This overload raises for a missing value; that error is logged and swallowed like any
        /// other.
        /// </summary>
        public static void DeleteValue(RegistryKey regSubKey, string name)
        {
            try
            {
                regSubKey.DeleteValue(name);
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }
        }

        public static void DeleteValue(RegistryKey regSubKey, string name, bool throwOnMissingValue)
        {
            try
            {
                regSubKey.DeleteValue(name, throwOnMissingValue);
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// DeleteSubKey fails for a subkey that still has child keys; that error, like a missing
        /// subkey when throwOnMissingValue is true, is only logged.
        /// </summary>
        public static void DeleteSubKey(RegistryKey regSubKey, string subkey, bool throwOnMissingValue)
        {
            try
            {
                regSubKey.DeleteSubKey(subkey, throwOnMissingValue);
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }
        }
        public static void DeleteSubKey(RegistryKey regSubKey, string subkey)
        {
            try
            {
                regSubKey.DeleteSubKey(subkey);
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }
        }

    }

}
