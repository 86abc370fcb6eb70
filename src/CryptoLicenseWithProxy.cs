/*
 * Extends the base CryptoLicense class so that license server requests use a proxy chosen for each
 * request URI. The requests also bypass caching and skip the Expect: 100-continue handshake.
 */
using Eltador.Network;
using LogicNP.CryptoLicensing;
using System;
using System.Net;
using System.Net.Cache;

namespace Eltador.License;

internal class CryptoLicenseWithProxy : CryptoLicense
{
    private readonly IWebProxyProvider _proxyProvider;
    private readonly ILogger? _logger;

    public CryptoLicenseWithProxy(IWebProxyProvider proxyProvider, ILogger? logger)
    {
        _proxyProvider = proxyProvider;
        _logger = logger;
    }

    public override void InitWebRequest(HttpWebRequest request)
    {
        var proxy = _proxyProvider.GetProxy(request.RequestUri);

        if (proxy != null)
        {
            _logger?.LogDebug("Using proxy for license server web request: " + WebProxyToString(proxy));
            request.Proxy = proxy;
        }

        // Applied whether or not a proxy was found, and before the base class initializes the
        // request.
        request.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
        request.ServicePoint.Expect100Continue = false;

        base.InitWebRequest(request);
    }

    /// <summary>
    /// Resolves the given proxy's address for LicenseServiceURL so the debug log shows it; a null
    /// proxy gives an empty string.
    /// </summary>
    private string WebProxyToString(IWebProxy? proxy)
    {
        if (proxy == null)
        {
            return string.Empty;
        }

        return proxy.GetProxy(new Uri(LicenseServiceURL)).ToString();
    }
}
