// Stand-in for the host application's version: names the stand-in host and the library's version.
namespace Eltador.License.Stubs.Host;

internal class VersionProvider : IVersionProvider
{
    public string HostName => "Stand-in host";

    public string EltadorVersion => typeof(LicenseModule).Assembly.GetName().Version?.ToString() ?? string.Empty;
}
