/*
 * Builds a LicenseInfo for a license key and reads the stored grace-period token, checking both
 * against this machine's fingerprint. IClientLicenseCrypto parses and validates keys locally.
 * Offline keys are answered from their own data, while online keys and the no-key case go to
 * LicenseClientWrapper.
 */
using Eltador.License.Dto;
using Eltador.License.Utils;

namespace Eltador.License;

internal class LicenseInformationProvider : ILicenseInformationProvider
{
    private static readonly string TrialLicenseKey = string.Empty;
    private readonly LicenseClientWrapper _licenseClientWrapper;
    private readonly IFingerprintProvider _fingerprintProvider;
    private readonly IClientLicenseCrypto _clientLicenseCrypto;
    private readonly IGracePeriodTokenStorage _gracePeriodTokenStorage;

    public LicenseInformationProvider(
        LicenseClientWrapper licenseClientWrapper,
        IFingerprintProvider fingerprintProvider,
        IClientLicenseCrypto clientLicenseCrypto,
        IGracePeriodTokenStorage gracePeriodTokenStorage)
    {
        _licenseClientWrapper = licenseClientWrapper;
        _fingerprintProvider = fingerprintProvider;
        _clientLicenseCrypto = clientLicenseCrypto;
        _gracePeriodTokenStorage = gracePeriodTokenStorage;
    }

    public async Task<LicenseInfo> GetLicenseAsync(string? licenseKey)
    {
        // A null or empty key skips the fingerprint and local validation and asks
        // LicenseClientWrapper with TrialLicenseKey instead.
        if (string.IsNullOrEmpty(licenseKey))
        {
            return await _licenseClientWrapper.GetLicenseAsync(TrialLicenseKey).ConfigureAwait(false);
        }
        else
        {
            var fingerprint = _fingerprintProvider.GetFingerprint();
            var status = _clientLicenseCrypto.ParseAndValidateLicenseKey(licenseKey, fingerprint, out var keyData);
            // With no parsed key data there is no license id, and the result carries undefined
            // data plus the status mapped from the validation error.
            if (keyData is null)
            {
                return new LicenseInfo
                {
                    LicenseId = string.Empty,
                    LicenseStatus = LicenseInformationHelper.GetLicenseStatus(status),
                    LicenseData = LicenseInformationHelper.GetUndefinedLicenseData()
                };
            }

            var res = new LicenseInfo
            {
                LicenseId = keyData.LicenseId
            };

            if (keyData is OfflineKeyData offlineKeyData)
            {
                res.LicenseStatus = LicenseInformationHelper.GetLicenseStatus(status);
                res.LicenseData = LicenseInformationHelper.GetOfflineLicenseData(offlineKeyData);
            }
            else
            {
                // For online keys the local validation status is dropped: status and data come
                // from LicenseClientWrapper, while LicenseId still comes from the locally parsed
                // key.
                var licenseInfo = await _licenseClientWrapper.GetLicenseAsync(licenseKey).ConfigureAwait(false);
                res.LicenseStatus = licenseInfo.LicenseStatus;
                res.LicenseData = licenseInfo.LicenseData;
            }

            return res;
        }
    }

    public GracePeriodKeyData? GetGracePeriodKeyData()
    {
        var token = _gracePeriodTokenStorage.GetToken();
        if (string.IsNullOrEmpty(token))
        {
            return null;
        }

        var fingerprint = _fingerprintProvider.GetFingerprint();
        // The token is validated as GracePeriodKeyData against the same fingerprint. Any status
        // other than Ok gives null, and the stored token stays in place until
        // RemoveGracePeriodKeyData is called.
        var status = _clientLicenseCrypto.ParseAndValidateLicenseKey<GracePeriodKeyData>(token, fingerprint, out var gracePeriodKeyData);

        return status == LicenseError.Ok ? gracePeriodKeyData : null;
    }

    public bool TryGetGracePeriodKeyData(out GracePeriodKeyData gracePeriodKeyData)
    {
        // Returns true only when GetGracePeriodKeyData found a valid token; otherwise the out
        // value is null.
        gracePeriodKeyData = GetGracePeriodKeyData()!;
        return gracePeriodKeyData != null;
    }

    public void RemoveGracePeriodKeyData()
    {
        _gracePeriodTokenStorage.RemoveToken();
    }
}
