/*
 * Contract for looking up license details for a key asynchronously, and for reading or removing
 * stored grace-period key data.
 */
using Eltador.License.Dto;
using System.Threading.Tasks;

namespace Eltador.License;

public interface ILicenseInformationProvider
{
    public Task<LicenseInfo> GetLicenseAsync(string licenseKey);
    public void RemoveGracePeriodKeyData();
    public bool TryGetGracePeriodKeyData(out GracePeriodKeyData gracePeriodKeyData);
}
