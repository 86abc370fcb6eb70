// Stand-in for the host application's system information, read from Environment.
namespace Eltador.License.Stubs.Host;

internal class SystemInfoProvider : ISystemInfoProvider
{
    public string MachineName => Environment.MachineName;

    public string UserName => Environment.UserName;
}
