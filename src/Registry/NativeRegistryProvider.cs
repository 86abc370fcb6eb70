/*
 * Implements IRegistryProvider over Microsoft.Win32, and only on Windows. Each getter wraps a hive
 * root in a new NativeRegistryKey, and each subkey opened from it is wrapped again, so callers
 * only ever see IRegistryKey. Disposing a wrapper disposes the RegistryKey it holds.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;
using Microsoft.Win32;

namespace Eltador.Registry;

/// <summary>
/// The Windows registry through Microsoft.Win32.
/// </summary>
[SupportedOSPlatform("windows")]
internal class NativeRegistryProvider : IRegistryProvider
{
    public IRegistryKey GetLocalMachine()
    {
        return new NativeRegistryKey(Microsoft.Win32.Registry.LocalMachine);
    }

    public IRegistryKey GetCurrentUser()
    {
        return new NativeRegistryKey(Microsoft.Win32.Registry.CurrentUser);
    }

    private sealed class NativeRegistryKey(RegistryKey key) : IRegistryKey
    {
        public bool TryOpenSubKey(string name, [NotNullWhen(true)] out IRegistryKey? subKey)
        {
            // OpenSubKey opens the subkey read-only and gives null for a missing subkey, which
            // becomes false here.
            var nativeSubKey = key.OpenSubKey(name);
            subKey = nativeSubKey is null ? null : new NativeRegistryKey(nativeSubKey);
            return subKey is not null;
        }

        public IRegistryKey CreateSubKey(string name)
        {
            // writable: true lets the caller set and delete values; an existing subkey is opened
            // rather than replaced.
            return new NativeRegistryKey(key.CreateSubKey(name, writable: true));
        }

        public object? GetValue(string name)
        {
            return key.GetValue(name);
        }

        public void SetValue(string name, object value)
        {
            key.SetValue(name, value);
        }

        public void DeleteValue(string name)
        {
            key.DeleteValue(name, throwOnMissingValue: false);
        }

        public void Dispose()
        {
            key.Dispose();
        }
    }
}
