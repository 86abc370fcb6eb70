using System.Buffers.Text;
using System.Security.Cryptography;
using System.Text.Json;
using Eltador.License.Dto;
using Eltador.Time;

namespace Eltador.License.Utils;

/// <summary>
/// A key is "payload.signature": the base64url of the key data as JSON, then the base64url of its
/// ECDSA P-256 SHA-256 signature.
/// </summary>
internal class ClientLicenseCrypto : IClientLicenseCrypto
{
    private readonly ICertificateProvider _certificateProvider;
    private readonly IDateTimeProvider _dateTimeProvider;

    public ClientLicenseCrypto(ICertificateProvider certificateProvider, IDateTimeProvider dateTimeProvider)
    {
        _certificateProvider = certificateProvider;
        _dateTimeProvider = dateTimeProvider;
    }

    public LicenseError ParseAndValidateLicenseKey(string licenseKey, byte[] fingerprint, out KeyData? keyData)
    {
        return ParseAndValidateLicenseKey<KeyData>(licenseKey, fingerprint, out keyData);
    }

    public LicenseError ParseAndValidateLicenseKey<T>(string licenseKey, byte[] fingerprint, out T? keyData) where T : KeyData
    {
        keyData = ReadSignedKeyData(licenseKey) as T;
        if (keyData is null)
        {
            return LicenseError.Invalid;
        }

        // A key bound to a machine is only valid on that machine.
        if (keyData.Fingerprint is not null && !keyData.Fingerprint.AsSpan().SequenceEqual(fingerprint))
        {
            return LicenseError.Invalid;
        }

        return keyData.Expires < _dateTimeProvider.UtcNow ? LicenseError.Expired : LicenseError.Ok;
    }

    /// <summary>
    /// Returns null for a key that cannot be read or whose signature does not validate.
    /// </summary>
    private KeyData? ReadSignedKeyData(string licenseKey)
    {
        var parts = licenseKey.Split('.');
        if (parts.Length != 2)
        {
            return null;
        }

        try
        {
            var payload = Base64Url.DecodeFromChars(parts[0]);
            var signature = Base64Url.DecodeFromChars(parts[1]);

            using var publicKey = _certificateProvider.GetPublicKey();
            if (!publicKey.VerifyData(payload, signature, HashAlgorithmName.SHA256))
            {
                return null;
            }

            return JsonSerializer.Deserialize<KeyData>(payload);
        }
        catch (Exception exception) when (exception is FormatException or JsonException or NotSupportedException)
        {
            return null;
        }
    }
}
