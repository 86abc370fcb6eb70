/*
 * Holds the selected license and the full license list. The first call to EnsureInitializedAsync
 * reads the active keys from storage and fetches each key's details in parallel. It then ranks
 * them, may activate a fixed license, refreshes grace or expiring data and publishes the result.
 * The initialization task is created once and shared, so every caller awaits the same work and
 * sees the same outcome. Until state is published, SelectedLicense and AllLicenses throw
 * InvalidOperationException.
 */
namespace Eltador.License;

using Eltador.License.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

internal sealed class EltadorLicense : IEltadorLicense
{
    private readonly LicenseKeyStorageWrapper _licenseKeyStorageWrapper;
    private readonly LicenseClientWrapper _licenseClientWrapper;
    private readonly LicenseInformationProvider _licenseInformationProvider;
    /// <summary>
    /// LazyInitializer creates this lock on first use; the null-forgiving operator only satisfies
    /// the ref parameter.
    /// </summary>
    private object? _initializeLock;

    private Task? _initializeTask;
    private LicenseInfo? _selectedLicense;
    private IReadOnlyList<LicenseInfo>? _allLicenses;

    public LicenseInfo SelectedLicense
    {
        get => _selectedLicense ?? throw new InvalidOperationException("License not yet initialized.");
        private set => _selectedLicense = value;
    }

    public IReadOnlyList<LicenseInfo> AllLicenses
    {
        get => _allLicenses ?? throw new InvalidOperationException("License not yet initialized.");
        private set => _allLicenses = value;
    }

    /// <summary>
    /// Also becomes true after a failure, because the failure path stores a placeholder license.
    /// </summary>
    public bool IsInitialized => _selectedLicense != null;

    public EltadorLicense(LicenseKeyStorageWrapper licenseKeyStorageWrapper, LicenseClientWrapper licenseClientWrapper, LicenseInformationProvider licenseInformationProvider)
    {
        _licenseKeyStorageWrapper = licenseKeyStorageWrapper;
        _licenseClientWrapper = licenseClientWrapper;
        _licenseInformationProvider = licenseInformationProvider;
    }

    private Task LazyInitializeAsync()
    {
        // Runs InitializeLicenseKeyAsync at most once and caches the returned Task. A faulted task
        // is cached too, so a failed initialization is not retried.
        return LazyInitializer.EnsureInitialized(ref _initializeTask, ref _initializeLock!, InitializeLicenseKeyAsync);
    }

    public Task EnsureInitializedAsync()
    {
        return LazyInitializeAsync();
    }

    private async Task InitializeLicenseKeyAsync()
    {
        try
        {
            (IReadOnlyList<string> licenseKeys, LicenseKeyStorageLocation location, bool needsActivation) = await _licenseKeyStorageWrapper.GetActiveLicenseKeysAsync().ConfigureAwait(false);

            LicenseInfo[] licenses = await GetLicensesForKeysAsync(licenseKeys, location).ConfigureAwait(false);

            licenses = LicenseInfoPrioritizer.Prioritize(licenses);

            // First throws when no keys were returned, and that exception lands in the catch block
            // below.
            LicenseInfo preferredLicense = licenses.First();

            if (location == LicenseKeyStorageLocation.Account)
            {
                // Try to activate the first possible fixed license, otherwise just select the first.
                LicenseInfo? activatedLicense = await ActivateFirstPossibleAsync(licenses.Where(l => l.LicenseData.Type == LicenseType.Fixed)).ConfigureAwait(false);

                // Activation can change seat and error flags, so the list is ranked again before
                // falling back to its head.
                licenses = LicenseInfoPrioritizer.Prioritize(licenses);

                preferredLicense = activatedLicense ?? licenses.First();
            }
            else if (needsActivation)
            {
                // Outside account storage, a license is activated only when it is the preferred
                // license, has no error, is fixed and holds no seat yet.
                if (preferredLicense.LicenseStatus.Error == LicenseError.None &&
                    preferredLicense.LicenseData.Type == LicenseType.Fixed &&
                    !preferredLicense.LicenseStatus.OccupiesSeat)
                {
                    preferredLicense.LicenseStatus = await _licenseClientWrapper.ActivateFixedLicenseAsync(preferredLicense.LicenseKey).ConfigureAwait(false);
                }
            }

            await UpdateGraceAndSetLicenseStateAsync(preferredLicense, licenses).ConfigureAwait(false);
        }
        catch
        {
            // Any failure publishes a single placeholder license with an Internal error, so
            // readers see a defined state. The exception is then rethrown to every awaiting
            // caller.
            LicenseInfo licenseInfo = new();
            licenseInfo.LicenseStatus.Error = LicenseError.Internal;

            SelectedLicense = licenseInfo;
            AllLicenses = new[] { licenseInfo };

            throw;
        }
    }

    private async Task<LicenseInfo?> ActivateFirstPossibleAsync(IEnumerable<LicenseInfo> fixedLicenses)
    {
        // Walks the fixed licenses in ranked order. One that already holds a seat wins without a
        // server call; otherwise each license is activated in turn, and the first without an error
        // wins. Null means none succeeded.
        foreach (LicenseInfo license in fixedLicenses)
        {
            if (license.LicenseStatus.OccupiesSeat)
            {
                return license;
            }

            license.LicenseStatus = await _licenseClientWrapper.ActivateFixedLicenseAsync(license.LicenseKey).ConfigureAwait(false);

            if (license.LicenseStatus.Error == LicenseError.None)
            {
                return license;
            }
        }

        return null;
    }

    private async Task<LicenseInfo[]> GetLicensesForKeysAsync(IEnumerable<string> licenseKeys, LicenseKeyStorageLocation storageLocation)
    {
        // Task.WhenAll keeps results in input order, so the array lines up with licenseKeys. Each
        // result is copied into a new LicenseInfo that also records the key and where it was
        // stored.
        LicenseInfo[] licenses = await Task.WhenAll(licenseKeys.Select(async licenseKey =>
        {
            LicenseInfo licenseInfo = await _licenseInformationProvider.GetLicenseAsync(licenseKey).ConfigureAwait(false);

            return new LicenseInfo
            {
                LicenseKey = licenseKey,
                LicenseId = licenseInfo.LicenseId,
                LicenseData = licenseInfo.LicenseData,
                LicenseStatus = licenseInfo.LicenseStatus,
                LicenseKeyStorageLocation = storageLocation,
            };
        })).ConfigureAwait(false);

        return licenses;
    }

    private async Task<LicenseInfo> UpdateGracePeriodStateAsync(LicenseInfo license)
    {
        // A failed lookup is replaced by a local grace license when grace-period key data exists,
        // and its synthesized status holds one seat with no error. The license object is changed
        // in place and returned.
        if (license.LicenseStatus.Error == LicenseError.Internal)
        {
            GracePeriodKeyData? gracePeriodKeyData = _licenseInformationProvider.GetGracePeriodKeyData();
            if (gracePeriodKeyData != null)
            {
                license.LicenseStatus = LicenseInformationHelper.GetLicenseStatus(LicenseError.None);
                license.LicenseData = LicenseInformationHelper.GetGracePeriodLicenseData(gracePeriodKeyData);

                return license;
            }
        }

        if (license.LicenseStatus.Error != LicenseError.Internal)
        {
            // For grace or expiring licenses without an internal error, only the data is fetched
            // again and the earlier status is kept.
            if (license.LicenseData.Type == LicenseType.Grace || license.LicenseData.Type == LicenseType.Expiring)
            {
                LicenseInfo licenseInfo = await _licenseInformationProvider.GetLicenseAsync(license.LicenseKey).ConfigureAwait(false);

                license.LicenseData = licenseInfo.LicenseData;

                return license;
            }
        }

        return license;
    }

    private async Task UpdateGraceAndSetLicenseStateAsync(LicenseInfo license, LicenseInfo[] licenses)
    {
        license = await UpdateGracePeriodStateAsync(license).ConfigureAwait(false);

        SetLicenseState(license, licenses);
    }

    private void SetLicenseState(LicenseInfo newSelectedLicense, LicenseInfo[] licenses)
    {
        AllLicenses = licenses;
        SelectedLicense = newSelectedLicense;
    }
}
