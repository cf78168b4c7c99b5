/*
 * Reads and writes named values in one fixed subkey of HKEY_LOCAL_MACHINE under
 * SOFTWARE\WOW6432Node. Each call first creates the chain of parent keys if they are missing, so
 * even a read creates the keys and needs write access there.
 */
using App.Interfaces;
using Microsoft.Win32;

namespace App.Services
{
    public class RegistryService: IRegistryService
    {
        public RegistryService()
        {
        }

        public string Read(string key, string value)
        {
            // Returns the supplied default when the value is absent, and null when the stored
            // value is not a string.
            return Read(key, (object)value) as string;
        }

        public object Read(string key, object value)
        {
            object result = null;

            using(RegistryKey registryKey = Registry.LocalMachine)
            {
                registryKey.CreateSubKey(@"SOFTWARE\WOW6432Node").Dispose();
                registryKey.CreateSubKey(@"SOFTWARE\WOW6432Node\BraleRia", true).Dispose();
                using (RegistryKey regKey = registryKey.CreateSubKey(@"SOFTWARE\WOW6432Node\BraleRia\UpdateSystem", true))
                {
                    result = regKey.GetValue(key, value);
                    regKey.Flush();
                }
                registryKey.Flush();
            }
            return result;
        }

        public void Write(string key, string value)
        {
            // Values written through this overload are stored as REG_SZ strings.
            Write(key, value, RegistryValueKind.String);
        }

        public void Write(string key, object value, RegistryValueKind kind)
        {
            using (RegistryKey registryKey = Registry.LocalMachine)
            {
                registryKey.CreateSubKey(@"SOFTWARE\WOW6432Node").Dispose();
                registryKey.CreateSubKey(@"SOFTWARE\WOW6432Node\BraleRia", true).Dispose();
                using (RegistryKey regKey = registryKey.CreateSubKey(@"SOFTWARE\WOW6432Node\BraleRia\UpdateSystem", true))
                {
                    regKey.SetValue(key, value, kind);
                    regKey.Flush();
                }
                registryKey.Flush();
            }
        }
    }
}
