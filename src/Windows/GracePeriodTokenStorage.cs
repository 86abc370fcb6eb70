/*
 * Keeps the grace-period token as a single named current-user value in RegistryStorage. The
 * members are explicit interface implementations, so callers reach them only through
 * IGracePeriodTokenStorage. A null token is saved as an empty string.
 */
using System.Runtime.Versioning;
using Eltador.Registry;

namespace Eltador.License.Windows;

[SupportedOSPlatform("windows")]
internal class GracePeriodTokenStorage : IGracePeriodTokenStorage
{
    const string GracePeriodTokenKeyName = "GracePeriodToken";
    private readonly RegistryStorage _registryStorage;

    public GracePeriodTokenStorage(RegistryStorage registryStorage)
    {
        _registryStorage = registryStorage;
    }

    string? IGracePeriodTokenStorage.GetToken()
    {
        return _registryStorage.ReadFromCurrentUser<string>(GracePeriodTokenKeyName);
    }

    void IGracePeriodTokenStorage.SaveToken(string? token)
    {
        _registryStorage.SaveToCurrentUser(GracePeriodTokenKeyName, token ?? string.Empty);
    }

    void IGracePeriodTokenStorage.RemoveToken()
    {
        _registryStorage.RemoveFromCurrentUser(GracePeriodTokenKeyName);
    }
}
