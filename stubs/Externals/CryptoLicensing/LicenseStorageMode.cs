// Stand-in for LogicNP.CryptoLicensing's storage modes (see CryptoLicense.cs).
namespace LogicNP.CryptoLicensing;

public enum LicenseStorageMode
{
    External,
}
