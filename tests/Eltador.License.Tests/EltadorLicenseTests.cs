/*
 * Checks how IEltadorLicense starts up. Each test builds a TestHost container and may swap in a
 * failing key storage or license service. It then resolves the license, awaits
 * EnsureInitializedAsync, and reads the error, type and license list it publishes, along with the
 * files left under the host folder.
 */
using Autofac;
using Eltador.License.Client;
using Eltador.License.Dto;

namespace Eltador.License.Tests;

public class EltadorLicenseTests
{
    [Fact]
    public async Task EnsureInitializedAsync_NothingStored_PublishesTheTrialLookupAndSavesAnEmptyUserKey()
    {
        using var host = new TestHost();
        var license = host.Resolve<IEltadorLicense>();

        Assert.False(license.IsInitialized);
        // Before EnsureInitializedAsync has run, reading the selected or listed licenses throws
        // InvalidOperationException rather than giving an empty value.
        Assert.Throws<InvalidOperationException>(() => license.SelectedLicense);
        Assert.Throws<InvalidOperationException>(() => license.AllLicenses);

        await license.EnsureInitializedAsync();

        Assert.Equal(string.Empty, license.SelectedLicense.LicenseKey);
        Assert.Equal(LicenseKeyStorageLocation.None, license.SelectedLicense.LicenseKeyStorageLocation);
        Assert.Equal(LicenseError.Invalid, license.Error());
        Assert.Single(license.AllLicenses);
        // With nothing stored, the empty key used for the trial lookup is itself saved, so the
        // user key file now exists and is empty.
        Assert.Equal(string.Empty, File.ReadAllText(host.UserKeyPath));
    }

    [Fact]
    public async Task EnsureInitializedAsync_StoredKeyCannotBeRead_PublishesAnInternalErrorAndRethrows()
    {
        using var host = new TestHost(b => b.RegisterType<UnreadableKeyStorage>().As<ILicenseKeyStorage>());
        var license = host.Resolve<IEltadorLicense>();

        var initialization = license.EnsureInitializedAsync();

        await Assert.ThrowsAsync<IOException>(() => initialization);
        // A second call hands back the same faulted task rather than trying again. The license
        // still counts as initialized, with one Internal-error entry published before the
        // exception surfaced.
        Assert.Same(initialization, license.EnsureInitializedAsync());
        Assert.True(license.IsInitialized);
        Assert.Equal(LicenseError.Internal, license.Error());
        Assert.Single(license.AllLicenses);
    }

    [Fact]
    public async Task EnsureInitializedAsync_TrialLookupFailsAndGraceTokenIsNotSigned_KeepsTheInternalError()
    {
        // TestLicenseClient built with no answer throws HttpRequestException, so the trial lookup
        // fails.
        using var host = new TestHost(b => b.RegisterInstance(new TestLicenseClient()).As<ILicenseClient>());
        // A grace token without a valid signature cannot stand in for the failed lookup, so the
        // error stays Internal and the type Undefined. The last check shows initialization leaves
        // the token file on disk.
        host.Write(host.GraceTokenPath, "unsigned.token");
        var license = host.Resolve<IEltadorLicense>();

        await license.EnsureInitializedAsync();

        Assert.Equal(LicenseError.Internal, license.Error());
        Assert.Equal(LicenseType.Undefined, license.Type());
        Assert.True(File.Exists(host.GraceTokenPath));
    }

    /// <summary>
    /// Key storage whose four members all throw IOException, so initialization fails at its first
    /// read of a stored key.
    /// </summary>
    private sealed class UnreadableKeyStorage : ILicenseKeyStorage
    {
        public string GetUserLicense() => throw new IOException("Key storage cannot be read");

        public string GetMachineDefaultLicense() => throw new IOException("Key storage cannot be read");

        public void SaveUserLicense(string licenseKey) => throw new IOException("Key storage cannot be written");

        public void SaveMachineDefaultLicense(string licenseKey) => throw new IOException("Key storage cannot be written");
    }
}
