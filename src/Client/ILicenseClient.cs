using Eltador.License.Dto;

namespace Eltador.License.Client;

/// <summary>
/// Client of the license service; the host application hands it in.
/// </summary>
public interface ILicenseClient
{
    Task<GetLicenseDataResponse> GetLicenseDataAsync(GetLicenseDataRequest request);

    Task<ConvertCryptoLicenseKeyResponse> ConvertCryptoLicenseKeyAsync(ConvertCryptoLicenseKeyRequest request);
}
