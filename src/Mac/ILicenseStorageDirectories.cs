/*
 * Supplies the machine-wide and per-user directories that hold license files on macOS.
 */
using System.Runtime.Versioning;

namespace Eltador.License.Mac;

[SupportedOSPlatform("macos")]
public interface ILicenseStorageDirectories
{
    string MachineDirectory { get; }

    string UserDirectory { get; }
}
