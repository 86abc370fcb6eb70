using System.Security.Cryptography;

namespace Eltador.License.Utils;

/// <summary>
/// Gives the public key that license keys and grace tokens are signed against.
/// </summary>
public interface ICertificateProvider
{
    ECDsa GetPublicKey();
}
