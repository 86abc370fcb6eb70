/*
 * Finds, upgrades and stores the license key for the current user and machine. Keys are read from
 * ILicenseKeyStorage, taking the per-user key before the machine default. Each raw key is passed
 * through CryptoLicenseKeyConverter, and a converted key that differs from the stored one is
 * written back for the user. When storage holds no key, the key comes from ICryptoLicenseWrapper
 * instead. The active-key path falls back to a single DefaultLicenseKey with location None on
 * failure, while the list methods throw when a conversion fails.
 */
using Eltador.License.Dto;

namespace Eltador.License;

internal class LicenseKeyStorageWrapper : ILicenseKeyStorageWrapper
{
    private static readonly string DefaultLicenseKey = string.Empty;
    private readonly ILogger _logger;
    private readonly ILicenseKeyStorage _licenseKeyStorage;
    private readonly ICryptoLicenseWrapper _cryptoLicenseWrapper;
    private readonly CryptoLicenseKeyConverter _cryptoLicenseKeyConverter;

    public LicenseKeyStorageWrapper(
        ILogger logger,
        ILicenseKeyStorage licenseKeyStorage,
        ICryptoLicenseWrapper cryptoLicenseWrapper,
        CryptoLicenseKeyConverter cryptoLicenseKeyConverter)
    {
        _logger = logger;
        _licenseKeyStorage = licenseKeyStorage;
        _cryptoLicenseWrapper = cryptoLicenseWrapper;
        _cryptoLicenseKeyConverter = cryptoLicenseKeyConverter;
    }

    public async Task<(string LicenseKey, LicenseKeyStorageLocation LicenseFrom, bool IsAutoInstalled)> GetLicenseKeyAsync()
    {
        var (keys, location, needsActivation) = await GetActiveLicenseKeysAsync().ConfigureAwait(false);
        // GetActiveLicenseKeysAsync always returns at least one key, so index 0 exists; the third
        // item is its needsActivation value.
        return (keys[0], location, needsActivation);
    }

    public void UpdateLicenseKey(string? licenseKey)
    {
        // Only the user store is written here; a null or empty key is stored as DefaultLicenseKey.
        if (string.IsNullOrEmpty(licenseKey))
        {
            _licenseKeyStorage.SaveUserLicense(DefaultLicenseKey);
            return;
        }

        _licenseKeyStorage.SaveUserLicense(licenseKey);
    }

    public async Task<IReadOnlyList<(string LicenseKey, LicenseKeyStorageLocation Location)>> GetAllLicenseKeysAsync()
    {
        var rawKeys = new List<(string?, LicenseKeyStorageLocation)>();

        var userLicense = _licenseKeyStorage.GetUserLicense(); // may be null for unsupported retro license key serialization
        if (!string.IsNullOrEmpty(userLicense))
        {
            rawKeys.Add((userLicense, LicenseKeyStorageLocation.LocalCurrentUser));
        }

        var defaultMachineLicense = _licenseKeyStorage.GetMachineDefaultLicense();
        if (!string.IsNullOrEmpty(defaultMachineLicense))
        {
            rawKeys.Add((defaultMachineLicense, LicenseKeyStorageLocation.LocalMachine));
        }

        // When neither store holds a key, one (string.Empty, None) entry is still converted, so
        // the returned list always has at least one element.
        if (!rawKeys.Any())
        {
            rawKeys.Add((string.Empty, LicenseKeyStorageLocation.None));
        }

        // Throws InvalidOperationException if any key fails conversion, unlike
        // GetActiveLicenseKeysAsync, which falls back to the default response.
        return await ConvertKeysAsync(rawKeys).ConfigureAwait(false);
    }

    public async Task<(IReadOnlyList<string> LicenseKeys, LicenseKeyStorageLocation LicenseFrom, bool IsAutoInstalled)> GetActiveLicenseKeysAsync()
    {
        var (rawKeys, location) = GetLicenseKeyFromStorage();
        // On this path the third result item is true only for a key found in the machine store.
        var needsActivation = location == LicenseKeyStorageLocation.LocalMachine;

        // The list is empty only when the user value is null and there is no machine key; that
        // case is handed to InitializeLocalLicenseKeyStorageAsync.
        if (!rawKeys.Any())
        {
            return await InitializeLocalLicenseKeyStorageAsync().ConfigureAwait(false);
        }

        // Keys are converted concurrently, and WhenAll keeps their order; each conversion that
        // changes a key is saved back for this location.
        var keys = await Task.WhenAll(rawKeys.Select(async key =>
            await ConvertAndSaveCryptoLicenseKeyAsync(key, location).ConfigureAwait(false))).ConfigureAwait(false);
        // If any converted key is null or empty, the whole result is replaced by the default
        // response, losing the location and activation flag.
        if (keys.Any(string.IsNullOrEmpty))
        {
            return GetDefaultKeyResponse();
        }

        return (keys!, location, needsActivation);
    }

    public async Task<(string? LicenseKey, LicenseKeyStorageLocation LicenseFrom)[]> GetExtendedLicenseListAsync(IReadOnlyList<LicenseInfo> allLicenses)
    {
        var extendedLicenseList = new List<(string? licenseKey, LicenseKeyStorageLocation licenseKeyStorageLocation)>();

        // Each LicenseInfo key is converted again, keeping its location; a failed conversion
        // throws InvalidOperationException.
        var initialLicenses = await ConvertKeysAsync(allLicenses.Select(x => (x.LicenseKey, x.LicenseKeyStorageLocation)))
            .ConfigureAwait(false);
        extendedLicenseList.AddRange(initialLicenses);

        // The machine default key is added only when some license came from the user store. Its
        // converted form must also be absent from the converted list, so it never appears twice.
        if (initialLicenses.Any(x => x.licenseKeyStorageLocation == LicenseKeyStorageLocation.LocalCurrentUser))
        {
            var localMachineLicenseKey = _licenseKeyStorage.GetMachineDefaultLicense();
            if (!string.IsNullOrEmpty(localMachineLicenseKey))
            {
                var convertedLicense = await ConvertKeyAsync(localMachineLicenseKey).ConfigureAwait(false);
                if (initialLicenses.All(l => l.licenseKey != convertedLicense))
                {
                    extendedLicenseList.Add((convertedLicense, LicenseKeyStorageLocation.LocalMachine));
                }
            }
        }

        return extendedLicenseList.ToArray();
    }

    private async Task<(string? licenseKey, LicenseKeyStorageLocation licenseKeyStorageLocation)[]> ConvertKeysAsync(
        IEnumerable<(string?, LicenseKeyStorageLocation)> licenseKeys)
    {
        return await Task.WhenAll(licenseKeys.Select(async key =>
        {
            var convertedKey = await ConvertKeyAsync(key.Item1).ConfigureAwait(false);
            return (convertedKey, key.Item2);
        })).ConfigureAwait(false);
    }

    private async Task<string?> ConvertKeyAsync(string? key)
    {
        var (error, converted) = await _cryptoLicenseKeyConverter.CheckAndUpdateAsync(key).ConfigureAwait(false);
        // Any error other than Ok throws rather than falling back;
        // ConvertAndSaveCryptoLicenseKeyAsync is the path that falls back to DefaultLicenseKey
        // instead.
        return error == LicenseError.Ok ? converted : throw new InvalidOperationException("Crypto License conversion failed");
    }

    private async Task<(IReadOnlyList<string>, LicenseKeyStorageLocation, bool needsActivation)> InitializeLocalLicenseKeyStorageAsync()
    {
        var cryptoLicense = _cryptoLicenseWrapper.GetLicenseKey();
        // With no key from ICryptoLicenseWrapper, DefaultLicenseKey is written for the current
        // user, and a failed write is only logged.
        if (string.IsNullOrEmpty(cryptoLicense))
        {
            TrySaveLicenseKey(DefaultLicenseKey, LicenseKeyStorageLocation.LocalCurrentUser);
            return GetDefaultKeyResponse();
        }

        // The key from ICryptoLicenseWrapper is converted and saved into the user store; a null or
        // empty conversion result gives the default response.
        var convertedCryptoLicense = await ConvertAndSaveCryptoLicenseKeyAsync(cryptoLicense, LicenseKeyStorageLocation.LocalCurrentUser).ConfigureAwait(false);
        if (string.IsNullOrEmpty(convertedCryptoLicense))
        {
            return GetDefaultKeyResponse();
        }

        // Here the activation flag comes from ICryptoLicenseWrapper, not from the storage location
        // as in GetActiveLicenseKeysAsync.
        var needsActivation = _cryptoLicenseWrapper.IsCurrentMachineActivated();
        return (new[] { convertedCryptoLicense }, LicenseKeyStorageLocation.LocalCurrentUser, needsActivation);
    }

    private (IReadOnlyList<string> rawKeys, LicenseKeyStorageLocation location) GetLicenseKeyFromStorage()
    {
        // The user value wins over the machine default, and at most one raw key is returned.
        var userLicense = _licenseKeyStorage.GetUserLicense();
        if (!string.IsNullOrEmpty(userLicense))
        {
            return (new[] { userLicense! }, LicenseKeyStorageLocation.LocalCurrentUser);
        }

        var machineLicense = _licenseKeyStorage.GetMachineDefaultLicense();
        if (!string.IsNullOrEmpty(machineLicense))
        {
            return (new[] { machineLicense }, LicenseKeyStorageLocation.LocalMachine);
        }

        // We still want to upgrade when there is an unsupported retro key
        return userLicense == null ? (Array.Empty<string>(), LicenseKeyStorageLocation.None) : (new[] { userLicense }, LicenseKeyStorageLocation.None);
    }

    private async Task<string?> ConvertAndSaveCryptoLicenseKeyAsync(string licenseKey, LicenseKeyStorageLocation location)
    {
        var (error, converted) = await _cryptoLicenseKeyConverter.CheckAndUpdateAsync(licenseKey).ConfigureAwait(false);
        // StorageError returns DefaultLicenseKey at once and saves nothing. Any other error
        // replaces the key with DefaultLicenseKey, which is then saved if it differs from the
        // input.
        if (error == LicenseError.StorageError)
        {
            return DefaultLicenseKey;
        }

        if (error != LicenseError.Ok)
        {
            converted = DefaultLicenseKey;
        }

        // Only a key changed by conversion or fallback is written back, and TrySaveLicenseKey
        // writes nothing for the None or LocalMachine locations.
        if (licenseKey != converted)
        {
            TrySaveLicenseKey(converted, location);
        }

        return converted;
    }

    private void TrySaveLicenseKey(string? licenseKey, LicenseKeyStorageLocation location)
    {
        // Only user-store keys are written; other locations are skipped. Any exception from the
        // store is logged and swallowed so key lookup can continue.
        try
        {
            if (location == LicenseKeyStorageLocation.LocalCurrentUser)
            {
                _licenseKeyStorage.SaveUserLicense(licenseKey);
            }
        }
        catch (Exception exception)
        {
            _logger.LogException(exception);
        }
    }

    private static (IReadOnlyList<string>, LicenseKeyStorageLocation, bool needsActivation) GetDefaultKeyResponse()
    {
        // The single DefaultLicenseKey entry keeps the key list non-empty for GetLicenseKeyAsync.
        return (new[] { DefaultLicenseKey }, LicenseKeyStorageLocation.None, false);
    }
}
