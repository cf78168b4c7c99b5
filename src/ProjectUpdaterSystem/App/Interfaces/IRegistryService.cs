/*
 * Reads values, falling back to a given default when one is absent, and writes string or typed
 * values under the update system's registry key, per its tests.
 */
using Microsoft.Win32;

namespace App.Interfaces
{
    public interface IRegistryService
    {
        string Read(string key, string value);

        object Read(string key, object value);

        void Write(string key, string value);

        void Write(string key, object value, RegistryValueKind kind);
    }
}
