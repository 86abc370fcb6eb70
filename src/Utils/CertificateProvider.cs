using System.Security.Cryptography;

namespace Eltador.License.Utils;

internal class CertificateProvider : ICertificateProvider
{
    /// <summary>
    /// Public half of the ECDSA P-256 signing key, as a base64 SubjectPublicKeyInfo.
    /// </summary>
    internal const string LicensePublicKey = "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEsaS0T69TxnhR07ulWf8rqDKybLd8TEn5Z62jJ3uUX0IaOE4S3wzwlEvDU4wOr5l84+EMpUbYUpwokLhMOAz8gA==";

    /// <summary>
    /// Returns a new key each call; the caller disposes it.
    /// </summary>
    public ECDsa GetPublicKey()
    {
        var key = ECDsa.Create();
        key.ImportSubjectPublicKeyInfo(Convert.FromBase64String(LicensePublicKey), out _);
        return key;
    }
}
