/*
 * Implements IClientHttpCrypto, whose interface declares no members.
 */
namespace Eltador.License.Utils;

internal class ClientHttpCrypto : IClientHttpCrypto
{
}
