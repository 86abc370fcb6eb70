/*
 * Request to the license service to exchange a CryptoLicensing key for a new key.
 */
namespace Eltador.License.Dto;

public class ConvertCryptoLicenseKeyRequest
{
    public string LicenseKey { get; set; } = string.Empty;
}
