/*
 * Decides whether a stored license key must be replaced. Keys that fail the crypto-license
 * signature check pass through unchanged, and signed evaluation keys map to an empty key. Any
 * other signed key is converted by the server.
 */
namespace Eltador.License;

using System.Threading.Tasks;
using Eltador.License.Dto;

internal class CryptoLicenseKeyConverter
{
    private readonly ICryptoLicenseWrapper _cryptoLicenseWrapper;
    private readonly LicenseClientWrapper _licenseClientWrapper;

    public CryptoLicenseKeyConverter(ICryptoLicenseWrapper cryptoLicenseWrapper, LicenseClientWrapper licenseClientWrapper)
    {
        _cryptoLicenseWrapper = cryptoLicenseWrapper;
        _licenseClientWrapper = licenseClientWrapper;
    }

    public async Task<(LicenseError, string)> CheckAndUpdateAsync(string licenseKey)
    {
        if (!_cryptoLicenseWrapper.IsCryptoLicenseKey(licenseKey))
        {
            return (LicenseError.None, licenseKey);
        }

        if (_cryptoLicenseWrapper.IsEvaluationLicenseKey(licenseKey))
        {
            // An empty key with no error drops the evaluation key without replacing it, whereas a
            // failed server conversion yields LicenseError.Internal with an empty key.
            return (LicenseError.None, string.Empty);
        }

        return await _licenseClientWrapper.ConvertCryptoLicenseKeyAsync(licenseKey).ConfigureAwait(false);
    }
}
