using System.Net;

namespace Eltador.Network;

public interface IWebProxyProvider
{
    /// <summary>
    /// Returns null when the address is reached without a proxy.
    /// </summary>
    IWebProxy? GetProxy(Uri address);
}
