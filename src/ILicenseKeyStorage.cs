/*
 * Reads and writes license keys in a per-user slot and a machine-wide default slot.
 */
namespace Eltador.License;

public interface ILicenseKeyStorage
{
    string GetUserLicense();

    void SaveUserLicense(string licenseKey);

    string GetMachineDefaultLicense();

    void SaveMachineDefaultLicense(string licenseKey);
}
