namespace Eltador.Registry;

/// <summary>
/// Opens the roots of the registry hives the license module uses.
/// </summary>
public interface IRegistryProvider
{
    IRegistryKey GetLocalMachine();

    IRegistryKey GetCurrentUser();
}
