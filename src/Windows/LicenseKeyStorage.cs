/*
 * Reads and writes the license key in RegistryStorage under one value name, once in the
 * current-user scope and once in the local-machine scope. The members are explicit
 * ILicenseKeyStorage implementations, so they are reached only through that interface. Both save
 * methods turn a null key into an empty string before writing.
 */
using System.Runtime.Versioning;
using Eltador.Registry;

namespace Eltador.License.Windows;

[SupportedOSPlatform("windows")]
internal class LicenseKeyStorage : ILicenseKeyStorage
{
    private const string LicenseKeyName = "LicenseKey";
    private readonly RegistryStorage _registryStorage;

    public LicenseKeyStorage(RegistryStorage registryStorage)
    {
        _registryStorage = registryStorage;
    }

    string? ILicenseKeyStorage.GetMachineDefaultLicense()
    {
        return _registryStorage.ReadFromLocalMachine<string?>(LicenseKeyName);
    }

    string? ILicenseKeyStorage.GetUserLicense()
    {
        return _registryStorage.ReadFromCurrentUser<string?>(LicenseKeyName);
    }

    void ILicenseKeyStorage.SaveMachineDefaultLicense(string? licenseKey)
    {
        _registryStorage.SaveToLocalMachine(LicenseKeyName, licenseKey ?? string.Empty);
    }

    void ILicenseKeyStorage.SaveUserLicense(string? licenseKey)
    {
        _registryStorage.SaveToCurrentUser(LicenseKeyName, licenseKey ?? string.Empty);
    }
}
