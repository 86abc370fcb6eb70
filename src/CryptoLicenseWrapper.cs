/*
 * Checks license keys and the machine's stored license against the embedded validation key using
 * the CryptoLicense type. The key checks build a throwaway in-memory license from the key text.
 * The activation and stored-key queries load the externally stored license on every call, so
 * nothing is cached between calls.
 */
namespace Eltador.License;

using LogicNP.CryptoLicensing;

internal class CryptoLicenseWrapper : ICryptoLicenseWrapper
{
    /// <summary>
    /// Every CryptoLicense built in this class verifies signatures against this key.
    /// </summary>
    internal const string CryptoLicenseValidationKey = "AAACgACAhqA5byhB022EHOu3Fom2zowRudWVyHoKc+zx3rKsyTEV9sHtFwVdA70m9EODXbPJ4jfc5tYuxksXWbp9X4LFWsyTdDVaOFu4V/iDRVtE3+VZAje5i0tNyYwSn+PeGVTCubteasVVC3l86zgbDfdo8/C3rU5nTshq3KJp8+n+3VFLDRXH";

    public bool IsCryptoLicenseKey(string licenseKey)
    {
        if (string.IsNullOrEmpty(licenseKey))
        {
            return false;
        }

        CryptoLicense? license = CreateLocalLicense(licenseKey);

        // A key counts as crypto-format only when it can be assigned and its signature verifies. A
        // key whose assignment throws makes CreateLocalLicense return null, so the result is
        // false.
        return license != null && license.ValidateSignature();
    }

    public bool IsEvaluationLicenseKey(string licenseKey)
    {
        if (string.IsNullOrEmpty(licenseKey))
        {
            return false;
        }

        CryptoLicense? license = CreateLocalLicense(licenseKey);

        return license != null && license.ValidateSignature() && license.IsEvaluationLicense();
    }

    public bool IsCurrentMachineActivated()
    {
        CryptoLicense license = new(LicenseStorageMode.External, CryptoLicenseValidationKey);

        // All five conditions must hold: a stored license loads, its signature is valid, it
        // carries a machine code that matches this machine, and none of its data is waiting to be
        // synchronized.
        return license.Load() &&
               license.ValidateSignature() &&
               license.HasMachineCode &&
               license.IsMachineCodeValid() &&
               !license.Status.HasFlag(LicenseStatus.LicenseDataPendingSynchronization);
    }

    public string? GetLicenseKey()
    {
        CryptoLicense license = new(LicenseStorageMode.External, CryptoLicenseValidationKey);
        if (license.Load())
        {
            return license.LicenseCode;
        }

        return default;
    }

    private static CryptoLicense? CreateLocalLicense(string licenseKey)
    {
        try
        {
            return new CryptoLicense
            {
                ValidationKey = CryptoLicenseValidationKey,
                StorageMode = LicenseStorageMode.External,
                LicenseCode = licenseKey,
            };
        }
        catch
        {
            return default;
        }
    }
}
