/*
 * Reads a string value under HKEY_LOCAL_MACHINE; a missing key, missing value or non-string value
 * gives null.
 */
using Microsoft.Win32;

namespace Library
{
    public static class CSMethods
    {
        public static string RegistryGetString(string path, string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path))
            {
                return key == null ? null : key.GetValue(name) as string;
            }
        }
    }
}
