namespace Eltador.License.Utils;

/// <summary>
/// Cryptography for the license service's HTTP messages. No member is called yet.
/// </summary>
public interface IClientHttpCrypto
{
}
