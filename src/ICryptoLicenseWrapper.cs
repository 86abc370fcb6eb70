/*
 * Contract for reading a license key, checking machine activation and classifying key strings.
 */
namespace Eltador.License;

public interface ICryptoLicenseWrapper
{
    string GetLicenseKey();

    bool IsCurrentMachineActivated();

    bool IsCryptoLicenseKey(string licenseKey);

    bool IsEvaluationLicenseKey(string licenseKey);
}
