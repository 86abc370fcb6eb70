/*
 * Tests the license key storage wrapper as resolved from a TestHost container, which gives each
 * test its own user and machine key files and is disposed by the using declaration. Each test
 * seeds those files, resolves ILicenseKeyStorageWrapper, calls it and checks the keys, storage
 * location and auto-install flag it reports, as well as what ends up on disk. A stored user key
 * takes precedence over the machine key.
 */
using Autofac;

namespace Eltador.License.Tests;

public class LicenseKeyStorageWrapperTests
{
    [Fact]
    public async Task UpdateLicenseKey_StoresTheUserKeyThatIsThenUsedBeforeTheMachineKey()
    {
        using var host = new TestHost();
        host.Write(host.MachineKeyPath, "machine-key");
        var wrapper = host.Resolve<ILicenseKeyStorageWrapper>();

        wrapper.UpdateLicenseKey("user-key");
        // The machine file still holds a key, yet the active list has only the user key, because
        // the user location wins.
        var (keys, location, isAutoInstalled) = await wrapper.GetActiveLicenseKeysAsync();

        Assert.Equal("user-key", File.ReadAllText(host.UserKeyPath));
        Assert.Equal(["user-key"], keys);
        Assert.Equal(LicenseKeyStorageLocation.LocalCurrentUser, location);
        Assert.False(isAutoInstalled);
        // GetAllLicenseKeysAsync returns every stored key, with the user entry first and then the
        // machine entry.
        Assert.Equal(
            [("user-key", LicenseKeyStorageLocation.LocalCurrentUser), ("machine-key", LicenseKeyStorageLocation.LocalMachine)],
            await wrapper.GetAllLicenseKeysAsync());
    }

    [Fact]
    public async Task GetActiveLicenseKeysAsync_OnlyAMachineKey_NeedsActivation()
    {
        using var host = new TestHost();
        host.Write(host.MachineKeyPath, "machine-key");

        var (keys, location, isAutoInstalled) = await host.Resolve<ILicenseKeyStorageWrapper>().GetActiveLicenseKeysAsync();

        Assert.Equal(["machine-key"], keys);
        Assert.Equal(LicenseKeyStorageLocation.LocalMachine, location);
        // The auto-install flag is true here, when the only active key came from the machine file.
        Assert.True(isAutoInstalled);
    }

    [Fact]
    public async Task GetLicenseKeyAsync_NothingStored_SavesAnEmptyUserKeyAndGivesTheTrialKey()
    {
        using var host = new TestHost();

        var (key, location, isAutoInstalled) = await host.Resolve<ILicenseKeyStorageWrapper>().GetLicenseKeyAsync();

        // With no files seeded, the wrapper creates the user file and writes an empty string to
        // it.
        Assert.Equal((string.Empty, LicenseKeyStorageLocation.None, false), (key, location, isAutoInstalled));
        Assert.Equal(string.Empty, File.ReadAllText(host.UserKeyPath));
    }

    [Fact]
    public async Task GetActiveLicenseKeysAsync_EvaluationCryptoLicenseKey_IsDroppedForTheTrial()
    {
        // The builder callback replaces the crypto wrapper with EvaluationKeys, so the stored user
        // key is treated as an evaluation key.
        using var host = new TestHost(b => b.RegisterType<EvaluationKeys>().As<ICryptoLicenseWrapper>());
        host.Write(host.UserKeyPath, "evaluation-key");

        var (keys, location, _) = await host.Resolve<ILicenseKeyStorageWrapper>().GetActiveLicenseKeysAsync();

        Assert.Equal([string.Empty], keys);
        Assert.Equal(LicenseKeyStorageLocation.None, location);
        // The evaluation key is dropped: the returned list holds one empty key, and the user file
        // is overwritten with an empty string.
        Assert.Equal(string.Empty, File.ReadAllText(host.UserKeyPath));
    }

    [Fact]
    public async Task GetExtendedLicenseListAsync_AddsADifferentStoredMachineKeyOnlyBesideAUserKey()
    {
        using var host = new TestHost();
        host.Write(host.MachineKeyPath, "machine-key");
        var wrapper = host.Resolve<ILicenseKeyStorageWrapper>();
        LicenseInfo User(string key) => new() { LicenseKey = key, LicenseKeyStorageLocation = LicenseKeyStorageLocation.LocalCurrentUser };

        // The machine key is appended only when the input has a user-location entry whose key
        // differs from it.
        var besideUserKey = await wrapper.GetExtendedLicenseListAsync([User("user-key")]);
        var sameKey = await wrapper.GetExtendedLicenseListAsync([User("machine-key")]);
        var withoutUserKey = await wrapper.GetExtendedLicenseListAsync([new LicenseInfo { LicenseKey = "machine-key", LicenseKeyStorageLocation = LicenseKeyStorageLocation.LocalMachine }]);

        Assert.Equal([("user-key", LicenseKeyStorageLocation.LocalCurrentUser), ("machine-key", LicenseKeyStorageLocation.LocalMachine)], besideUserKey);
        Assert.Single(sameKey);
        Assert.Single(withoutUserKey);

        // An empty machine file counts as no stored key, so nothing is appended.
        host.Write(host.MachineKeyPath, string.Empty);
        Assert.Single(await wrapper.GetExtendedLicenseListAsync([User("user-key")]));
    }

    /// <summary>
    /// Takes every key for a CryptoLicensing evaluation key.
    /// </summary>
    private sealed class EvaluationKeys : ICryptoLicenseWrapper
    {
        public string GetLicenseKey() => null!;

        public bool IsCurrentMachineActivated() => false;

        public bool IsCryptoLicenseKey(string licenseKey) => true;

        public bool IsEvaluationLicenseKey(string licenseKey) => true;
    }
}
