using Eltador.License.Dto;

namespace Eltador.License.Utils;

/// <summary>
/// Reads signed license keys and grace tokens and checks them against this machine and the license
/// clock.
/// </summary>
public interface IClientLicenseCrypto
{
    /// <summary>
    /// Ok for a key that is signed, of kind T, bound to no machine or to this one, and not expired.
    /// Unreadable, badly signed or of another kind: Invalid with no data. Bound to another machine:
    /// Invalid, past its expiry: Expired, both with the data.
    /// </summary>
    LicenseError ParseAndValidateLicenseKey<T>(string licenseKey, byte[] fingerprint, out T? keyData) where T : KeyData;

    /// <summary>
    /// Reads a key of any kind.
    /// </summary>
    LicenseError ParseAndValidateLicenseKey(string licenseKey, byte[] fingerprint, out KeyData? keyData);
}
