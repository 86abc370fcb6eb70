/*
 * Checks that CryptoLicenseWithProxy, resolved from the test host with a fixed proxy provider,
 * puts that proxy, a no-cache policy and no Expect: 100-continue on a license server request.
 */
using System.Net;
using System.Net.Cache;
using Autofac;
using Eltador.Network;

namespace Eltador.License.Tests;

public class CryptoLicenseWithProxyTests
{
    [Fact]
    public void InitWebRequest_SetsTheProxyNoCacheAndNoExpect100Continue()
    {
        var proxy = new WebProxy("http://127.0.0.1:3128");
        using var host = new TestHost(b => b.RegisterInstance(new FixedProxy(proxy)).As<IWebProxyProvider>());
        var request = WebRequest.CreateHttp("http://127.0.0.1/license");

        host.Resolve<CryptoLicenseWithProxy>().InitWebRequest(request);

        Assert.Same(proxy, request.Proxy);
        Assert.Equal(RequestCacheLevel.NoCacheNoStore, request.CachePolicy?.Level);
        Assert.False(request.ServicePoint.Expect100Continue);
    }

    /// <summary>
    /// Returns the same proxy for every address, so the assertion can compare by reference.
    /// </summary>
    private sealed class FixedProxy(IWebProxy proxy) : IWebProxyProvider
    {
        public IWebProxy? GetProxy(Uri address) => proxy;
    }
}
