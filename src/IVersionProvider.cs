/*
 * Supplies the host name and the Eltador version as strings.
 */
namespace Eltador.License;

public interface IVersionProvider
{
    string HostName { get; }
    string EltadorVersion { get; }
}
