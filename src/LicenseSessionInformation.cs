/*
 * Mutable value holding a license status, a session key and the session's expiry.
 */
namespace Eltador.License;

public struct LicenseSessionInformation
{
    public Dto.LicenseStatus LicenseStatus { get; set; }
    public string SessionKey { get; set; }
    public DateTime SessionValidUntil { get; set; }
}
