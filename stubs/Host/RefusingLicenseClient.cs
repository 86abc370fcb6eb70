// Stand-in for the license service and the client that speaks to it. It always refuses: every
// lookup answers Invalid with no seat, no license data and no grace token, and no key is converted.
using Eltador.License.Client;
using Eltador.License.Dto;

namespace Eltador.License.Stubs.Host;

public class RefusingLicenseClient : ILicenseClient
{
    public Task<GetLicenseDataResponse> GetLicenseDataAsync(GetLicenseDataRequest request)
    {
        return Task.FromResult(new GetLicenseDataResponse
        {
            LicenseStatus = new LicenseStatus { Error = LicenseError.Invalid },
            ServerUtcNow = DateTime.UtcNow,
        });
    }

    public Task<ConvertCryptoLicenseKeyResponse> ConvertCryptoLicenseKeyAsync(ConvertCryptoLicenseKeyRequest request)
    {
        return Task.FromResult(new ConvertCryptoLicenseKeyResponse { LicenseError = LicenseError.Invalid });
    }
}
