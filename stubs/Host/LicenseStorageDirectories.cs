// Stand-in for the host application's license folders: "user" and "machine" inside one folder.
using Eltador.License.Mac;

namespace Eltador.License.Stubs.Host;

internal class LicenseStorageDirectories(string storageDirectory) : ILicenseStorageDirectories
{
    public string MachineDirectory { get; } = Path.Combine(storageDirectory, "machine");

    public string UserDirectory { get; } = Path.Combine(storageDirectory, "user");
}
