// Stand-in for LogicNP.CryptoLicensing's CryptoLicense, a commercial licensing library that no
// registry serves. It is a licence check, so it validates no key: no signature, evaluation or
// machine code is ever valid, and no stored license is ever found.
using System.Net;

namespace LogicNP.CryptoLicensing;

public class CryptoLicense
{
    public CryptoLicense()
    {
    }

    public CryptoLicense(LicenseStorageMode storageMode, string validationKey)
    {
        StorageMode = storageMode;
        ValidationKey = validationKey;
    }

    public string ValidationKey { get; set; } = string.Empty;

    public LicenseStorageMode StorageMode { get; set; }

    public string LicenseCode { get; set; } = string.Empty;

    /// <summary>
    /// Points at this machine unless set.
    /// </summary>
    public string LicenseServiceURL { get; set; } = "http://localhost/";

    public bool HasMachineCode => false;

    public LicenseStatus Status { get; private set; }

    public bool Load() => false;

    public bool ValidateSignature() => false;

    public bool IsEvaluationLicense() => false;

    public bool IsMachineCodeValid() => false;

    /// <summary>
    /// Hook for the requests made to the license server; the stand-in sends none and sets nothing.
    /// </summary>
    public virtual void InitWebRequest(HttpWebRequest request)
    {
    }
}
