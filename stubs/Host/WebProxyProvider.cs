// Stand-in for the host application's proxy settings: the machine's proxy, null where none is set
// for the address.
using System.Net;
using Eltador.Network;

namespace Eltador.License.Stubs.Host;

internal class WebProxyProvider : IWebProxyProvider
{
    public IWebProxy? GetProxy(Uri address)
    {
        var proxy = HttpClient.DefaultProxy;
        return proxy.IsBypassed(address) ? null : proxy;
    }
}
