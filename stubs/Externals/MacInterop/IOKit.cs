// Stand-in for Eltador.MacInterop's IOKit binding, macOS's device registry. Only the platform
// entry is known: its IOPlatformUUID property answers this machine's id from /etc/machine-id.
namespace Eltador.MacInterop;

public static class IOKit
{
    private const string PlatformEntryPath = "IOService:/";
    private const string PlatformUUIDKey = "IOPlatformUUID";
    private const string MachineIdPath = "/etc/machine-id";

    public static uint MainPort => 0;

    /// <summary>
    /// Returns the entry's handle, or 0 for a path that names no entry.
    /// </summary>
    public static uint RegistryEntryFromPath(uint mainPort, string path)
    {
        return path == PlatformEntryPath ? 1u : 0u;
    }

    /// <summary>
    /// Returns the property's value, or null when the entry has no such property.
    /// </summary>
    public static object? RegistryEntryCreateCFProperty(uint entry, CoreFoundation.String key, nint allocator, uint options)
    {
        return entry == 1 && key.Value == PlatformUUIDKey ? File.ReadAllText(MachineIdPath).Trim() : null;
    }
}
