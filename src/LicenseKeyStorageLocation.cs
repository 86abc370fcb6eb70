/*
 * Names the place a license key was stored, where None (zero) is the default value.
 */
namespace Eltador.License;

public enum LicenseKeyStorageLocation
{
    None = 0,
    LocalCurrentUser,
    LocalMachine,
    Account
}
