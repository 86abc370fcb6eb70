using System.Diagnostics.CodeAnalysis;

namespace Eltador.Registry;

/// <summary>
/// One registry key and its values.
/// </summary>
public interface IRegistryKey : IDisposable
{
    /// <summary>
    /// Opens an existing subkey for reading; false when it does not exist.
    /// </summary>
    bool TryOpenSubKey(string name, [NotNullWhen(true)] out IRegistryKey? subKey);

    /// <summary>
    /// Opens the subkey for writing, creating it when it does not exist.
    /// </summary>
    IRegistryKey CreateSubKey(string name);

    /// <summary>
    /// Returns null when the value does not exist.
    /// </summary>
    object? GetValue(string name);

    void SetValue(string name, object value);

    /// <summary>
    /// Does nothing when the value does not exist.
    /// </summary>
    void DeleteValue(string name);
}
