/*
 * Stores license keys and the grace-period token as text files on macOS through an injected
 * file-system abstraction, reachable only through its two storage interfaces. The three file paths
 * are fixed at construction: the user key and the grace token go in the user directory, and the
 * machine key goes in the machine directory. Reads return null when the file is absent. Writes
 * first create the parent directory, then store a null value as an empty string.
 */
using System.IO;
using System.Runtime.Versioning;
using Eltador.FileSystem;

namespace Eltador.License.Mac;

[SupportedOSPlatform("macos")]
internal class LicenseKeyStorage(IFileSystemProvider fileSystemProvider, ILicenseStorageDirectories storageDirectories) :
    ILicenseKeyStorage,
    IGracePeriodTokenStorage
{
    private const string FileExtension = ".lic";

    /// <summary>
    /// Casting the enum to byte gives its number, so Key names the file "0.lic" and GracePeriod
    /// names it "1.lic". Reordering LicenseFilenames would change the file names on disk.
    /// </summary>
    private readonly string _userStoragePath = Path.Combine(storageDirectories.UserDirectory, ((byte)LicenseFilenames.Key) + FileExtension);
    private readonly string _machineStoragePath = Path.Combine(storageDirectories.MachineDirectory, ((byte)LicenseFilenames.Key) + FileExtension);
    private readonly string _gracePeriodTokenPath = Path.Combine(storageDirectories.UserDirectory, ((byte)LicenseFilenames.GracePeriod) + FileExtension);

    string ILicenseKeyStorage.GetMachineDefaultLicense()
        => !fileSystemProvider.Exists(_machineStoragePath)
            ? null
            : fileSystemProvider.ReadAllText(_machineStoragePath);

    string ILicenseKeyStorage.GetUserLicense()
        => !fileSystemProvider.Exists(_userStoragePath)
            ? null
            : fileSystemProvider.ReadAllText(_userStoragePath);

    void ILicenseKeyStorage.SaveMachineDefaultLicense(string licenseKey)
    {
        fileSystemProvider.CreateDirectory(Path.GetDirectoryName(_machineStoragePath));
        // A null key is written as an empty string, so a later read returns "" rather than null.
        fileSystemProvider.WriteAllText(_machineStoragePath, licenseKey ?? string.Empty);
    }

    void ILicenseKeyStorage.SaveUserLicense(string licenseKey)
    {
        fileSystemProvider.CreateDirectory(Path.GetDirectoryName(_userStoragePath));
        fileSystemProvider.WriteAllText(_userStoragePath, licenseKey ?? string.Empty);
    }

    string IGracePeriodTokenStorage.GetToken()
        => !fileSystemProvider.Exists(_gracePeriodTokenPath)
            ? null
            : fileSystemProvider.ReadAllText(_gracePeriodTokenPath);

    void IGracePeriodTokenStorage.SaveToken(string token)
    {
        fileSystemProvider.CreateDirectory(Path.GetDirectoryName(_gracePeriodTokenPath));
        fileSystemProvider.WriteAllText(_gracePeriodTokenPath, token ?? string.Empty);
    }

    void IGracePeriodTokenStorage.RemoveToken()
    {
        fileSystemProvider.Delete(_gracePeriodTokenPath);
    }

    private enum LicenseFilenames
    {
        Key,
        GracePeriod
    }
}
