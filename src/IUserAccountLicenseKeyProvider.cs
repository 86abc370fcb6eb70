/*
 * Contract that gives an account identifier and fetches that account's license keys
 * asynchronously, with cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Eltador.License;

public interface IUserAccountLicenseKeyProvider
{
    string AccountId { get; }
    Task<string[]> GetLicensesAsync(CancellationToken cancellationToken = default);
}
