/*
 * Asynchronous access to license keys that reports the storage location each key came from and
 * whether it was auto-installed, with a synchronous method for updating the key.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Eltador.License;

public interface ILicenseKeyStorageWrapper
{
    Task<(string LicenseKey, LicenseKeyStorageLocation LicenseFrom, bool IsAutoInstalled)> GetLicenseKeyAsync();
    Task<IReadOnlyList<(string LicenseKey, LicenseKeyStorageLocation Location)>> GetAllLicenseKeysAsync();
    Task<(IReadOnlyList<string> LicenseKeys, LicenseKeyStorageLocation LicenseFrom, bool IsAutoInstalled)> GetActiveLicenseKeysAsync();
    void UpdateLicenseKey(string licenseKey);
    /// <summary>
    /// Builds key and location pairs from licenses the caller already holds.
    /// </summary>
    Task<(string LicenseKey, LicenseKeyStorageLocation LicenseFrom)[]> GetExtendedLicenseListAsync(IReadOnlyList<LicenseInfo> allLicenses);
}
