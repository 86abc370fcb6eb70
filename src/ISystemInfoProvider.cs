/*
 * Contract that exposes the current machine name and user name.
 */
namespace Eltador.License;

public interface ISystemInfoProvider
{
    string MachineName { get; }
    string UserName { get; }
}
