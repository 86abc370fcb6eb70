/*
 * Tests ILicenseInformationProvider and IClientLicenseCrypto with keys that never validate: an
 * empty key, keys that cannot be read, and TamperedOfflineKey. TamperedOfflineKey has a
 * well-formed JSON payload but a signature made by some other signer. The empty key goes to the
 * license service while other keys are checked locally; both paths end in Invalid.
 * LicenseSessionManagerTests reuses TamperedOfflineKey.
 */
using System.Buffers.Text;
using System.Text;
using Eltador.License.Dto;
using Eltador.License.Utils;

namespace Eltador.License.Tests;

public class LicenseInformationProviderTests
{
    /// <summary>
    /// A key of the right form whose signature was not made by the license key's signer.
    /// </summary>
    internal static readonly string TamperedOfflineKey =
        Base64Url.EncodeToString(Encoding.UTF8.GetBytes("""{"kind":"offline","LicenseId":"L-1","Expires":"2099-01-01T00:00:00Z"}"""))
        + "." + Base64Url.EncodeToString(new byte[64]);

    [Fact]
    public async Task GetLicenseAsync_EmptyKeyIsAskedOfTheService_OtherKeysAreValidatedHere()
    {
        using var host = new TestHost();
        var provider = host.Resolve<ILicenseInformationProvider>();

        var trial = await provider.GetLicenseAsync(string.Empty);
        var tampered = await provider.GetLicenseAsync(TamperedOfflineKey);

        Assert.Equal(LicenseError.Invalid, trial.LicenseStatus.Error);
        Assert.Equal(LicenseFeatureSet.None, trial.LicenseStatus.FeatureSet);
        Assert.Equal(LicenseError.Invalid, tampered.LicenseStatus.Error);
        // A key rejected locally still reports the Basic feature set, while the service's answer
        // for the empty key gives None, so FeatureSet tells the two paths apart.
        Assert.Equal(LicenseFeatureSet.Basic, tampered.LicenseStatus.FeatureSet);
        // The payload's LicenseId "L-1" is not carried over from a rejected key; the result's id
        // is empty and its type Undefined.
        Assert.Equal(string.Empty, tampered.LicenseId);
        Assert.Equal(LicenseType.Undefined, tampered.LicenseData.Type);
    }

    [Fact]
    public void GracePeriodKeyData_UnsignedTokenIsRefusedAndRemoved()
    {
        using var host = new TestHost();
        var provider = host.Resolve<ILicenseInformationProvider>();
        host.Write(host.GraceTokenPath, TamperedOfflineKey);

        // The stored token fails validation, so TryGetGracePeriodKeyData returns false and sets
        // its out value to null.
        Assert.False(provider.TryGetGracePeriodKeyData(out var gracePeriodKeyData));
        Assert.Null(gracePeriodKeyData);

        // Deleting the file takes this explicit call, and the test needs it before checking that
        // the token path is gone.
        provider.RemoveGracePeriodKeyData();

        Assert.False(File.Exists(host.GraceTokenPath));
    }

    [Theory]
    [InlineData("no-signature")]
    [InlineData("not base64!.AAAA")]
    public void ParseAndValidateLicenseKey_UnreadableKey_IsInvalidWithoutData(string licenseKey)
    {
        using var host = new TestHost();

        // Both unreadable forms give Invalid with null key data, even with an empty fingerprint.
        var error = host.Resolve<IClientLicenseCrypto>().ParseAndValidateLicenseKey(licenseKey, [], out var keyData);

        Assert.Equal(LicenseError.Invalid, error);
        Assert.Null(keyData);
    }

    [Fact]
    public void ParseAndValidateLicenseKey_TamperedKey_IsInvalidWithoutData()
    {
        using var host = new TestHost();
        var crypto = host.Resolve<IClientLicenseCrypto>();
        // The machine's real fingerprint is passed, so the key's form and fingerprint input are as
        // expected and the check turns on its signature.
        var fingerprint = host.Resolve<IFingerprintProvider>().GetFingerprint();

        Assert.Equal(LicenseError.Invalid, crypto.ParseAndValidateLicenseKey<OfflineKeyData>(TamperedOfflineKey, fingerprint, out var offlineKeyData));
        Assert.Null(offlineKeyData);
    }
}
