// Stand-in for LogicNP.CryptoLicensing's license status flags (see CryptoLicense.cs).
namespace LogicNP.CryptoLicensing;

[Flags]
public enum LicenseStatus
{
    LicenseDataPendingSynchronization = 1,
}
