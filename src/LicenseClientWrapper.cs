/*
 * Adapts the license server client for the rest of the licensing code. License lookups send a
 * fingerprint and fixed client metadata, and they save the server's grace-period token and clock
 * as side effects. Any exception from a lookup or key conversion is logged and becomes a result
 * carrying LicenseError.Internal. The session and fixed-license methods return tasks already
 * faulted with InvalidOperationException, so awaiting them throws.
 */
namespace Eltador.License;

using System;
using System.Threading.Tasks;
using Eltador.License.Client;
using Eltador.License.Dto;

internal class LicenseClientWrapper
{
    private readonly ILogger _logger;
    private readonly ILicenseClient _licenseClient;
    private readonly IFingerprintProvider _fingerprintProvider;
    private readonly LicenseClientMetadata _clientMetadata;
    private readonly LicenseDateTimeProvider _licenseDateTimeProvider;
    private readonly IGracePeriodTokenStorage _gracePeriodTokenStorage;

    public LicenseClientWrapper(ILogger logger, ILicenseClient licenseClient, IFingerprintProvider fingerprintProvider, ISystemInfoProvider systemInfoProvider, IVersionProvider versionProvider, LicenseDateTimeProvider licenseDateTimeProvider, IGracePeriodTokenStorage gracePeriodTokenStorage)
    {
        _logger = logger;
        _licenseClient = licenseClient;
        _fingerprintProvider = fingerprintProvider;
        _licenseDateTimeProvider = licenseDateTimeProvider;
        _gracePeriodTokenStorage = gracePeriodTokenStorage;

        // The metadata is built once, so the host, version, machine and user names are those
        // present at construction.
        _clientMetadata = new LicenseClientMetadata
        {
            Cad = versionProvider.HostName,
            EltadorVersion = versionProvider.EltadorVersion,
            MachineName = systemInfoProvider.MachineName,
            UserName = systemInfoProvider.UserName,
            IsMac = OperatingSystem.IsMacOS()
        };
    }

    public async Task<LicenseInfo> GetLicenseAsync(string licenseKey)
    {
        try
        {
            GetLicenseDataRequest request = new()
            {
                LicenseKey = licenseKey,
                Fingerprint = _fingerprintProvider.GetFingerprint(),
                Metadata = _clientMetadata
            };
            GetLicenseDataResponse response = await _licenseClient.GetLicenseDataAsync(request).ConfigureAwait(false);

            // The token is saved before the clock is synced, so it is kept even if the time update
            // throws.
            SetCurrentGracePeriodToken(response.GracePeriodToken);

            // A server time whose Kind is not UTC makes the provider throw, and the catch below
            // turns that into an Internal result.
            SetCurrentTime(response.ServerUtcNow);

            // A response without license data gets Undefined data rather than null.
            return new LicenseInfo
            {
                LicenseId = response.LicenseId,
                LicenseStatus = response.LicenseStatus,
                LicenseData = response.LicenseData ?? LicenseInformationHelper.GetUndefinedLicenseData(),
            };
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
        }

        // Fallback after a logged exception: no seat, the Basic feature set, Undefined data, and
        // an empty key and id.
        return new LicenseInfo
        {
            LicenseStatus = LicenseInformationHelper.GetLicenseStatus(LicenseError.Internal),
            LicenseData = LicenseInformationHelper.GetUndefinedLicenseData(),
        };
    }

    public Task<LicenseSessionInformation> StartSessionAsync(string licenseKey)
    {
        // The exception is placed in the task rather than thrown, so it surfaces only when the
        // caller awaits.
        return Task.FromException<LicenseSessionInformation>(new InvalidOperationException("We are now using Chaos Licensing"));
    }

    public Task<LicenseSessionInformation> ContinueSessionAsync(string sessionKey)
    {
        return Task.FromException<LicenseSessionInformation>(new InvalidOperationException("We are now using Chaos Licensing"));
    }

    public Task<LicenseStatus> EndSessionAsync(string sessionKey)
    {
        return Task.FromException<LicenseStatus>(new InvalidOperationException("We are now using Chaos Licensing"));
    }

    public Task<LicenseStatus> ActivateFixedLicenseAsync(string licenseKey)
    {
        return Task.FromException<LicenseStatus>(new InvalidOperationException("We are now using Chaos Licensing"));
    }

    public Task<LicenseStatus> DeactivateFixedLicenseAsync(string licenseKey)
    {
        return Task.FromException<LicenseStatus>(new InvalidOperationException("We are now using Chaos Licensing"));
    }

    /// <summary>
    /// Returns the server's error and new key as given; any exception is logged and becomes
    /// (Internal, empty string).
    /// </summary>
    public async Task<(LicenseError, string)> ConvertCryptoLicenseKeyAsync(string cryptoLicenseKey)
    {
        try
        {
            ConvertCryptoLicenseKeyRequest request = new() { LicenseKey = cryptoLicenseKey };
            ConvertCryptoLicenseKeyResponse response = await _licenseClient.ConvertCryptoLicenseKeyAsync(request).ConfigureAwait(false);

            return (response.LicenseError, response.LicenseKey);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
        }

        return (LicenseError.Internal, string.Empty);
    }

    private void SetCurrentTime(DateTime serverUtcNow)
    {
        // DateTime.MinValue, the default of an unset DateTime, counts as no server time and leaves
        // the clock unchanged.
        if (serverUtcNow > DateTime.MinValue)
        {
            _licenseDateTimeProvider.SetCurrentTime(serverUtcNow);
        }
    }

    private void SetCurrentGracePeriodToken(string gracePeriodToken)
    {
        // A null or empty token leaves any previously saved token in place.
        if (!string.IsNullOrEmpty(gracePeriodToken))
        {
            _gracePeriodTokenStorage.SaveToken(gracePeriodToken);
        }
    }
}
