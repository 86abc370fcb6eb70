namespace Eltador.License.Dto;

public class ConvertCryptoLicenseKeyResponse
{
    public LicenseError LicenseError { get; set; }

    /// <summary>
    /// The key that replaces the CryptoLicensing key; empty when there is none.
    /// </summary>
    public string LicenseKey { get; set; } = string.Empty;
}
