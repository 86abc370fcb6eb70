/*
 * Reads, saves and removes one stored grace-period token string.
 */
namespace Eltador.License;

public interface IGracePeriodTokenStorage
{
    string GetToken();

    void SaveToken(string token);

    void RemoveToken();
}
