/*
 * Exposes the selected license and every known license, with an initialization flag and an
 * awaitable initialization step.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Eltador.License;

public interface IEltadorLicense
{
    LicenseInfo SelectedLicense { get; }
    IReadOnlyList<LicenseInfo> AllLicenses { get; }
    bool IsInitialized { get; }
    Task EnsureInitializedAsync();
}
