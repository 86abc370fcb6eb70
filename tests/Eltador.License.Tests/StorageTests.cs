/*
 * Tests the two key and grace-token stores. The Mac one uses files under the TestHost folder; the
 * Windows one uses RegistryStorage over InMemoryRegistryProvider. In both, a value never written
 * reads as null, a null key is written as an empty string, and RemoveToken clears the token.
 */
using Eltador.License.Stubs.Host;
using Eltador.Registry;

namespace Eltador.License.Tests;

public class StorageTests
{
    [Fact]
    public void MacStorage_ReadsAMissingFileAsNullAndWritesNullAsEmpty()
    {
        using var host = new TestHost();
        var keys = host.Resolve<ILicenseKeyStorage>();
        var tokens = host.Resolve<IGracePeriodTokenStorage>();

        Assert.Null(keys.GetUserLicense());
        Assert.Null(keys.GetMachineDefaultLicense());
        Assert.Null(tokens.GetToken());

        keys.SaveUserLicense(null!);
        keys.SaveMachineDefaultLicense("machine-key");
        tokens.SaveToken("token");

        // Saving null wrote an empty file, which reads back as an empty string, while a missing
        // file reads as null.
        Assert.Equal(string.Empty, keys.GetUserLicense());
        // The machine key is read straight from the path TestHost computes, which shows it lands
        // in the machine folder.
        Assert.Equal("machine-key", File.ReadAllText(host.MachineKeyPath));
        Assert.Equal("token", File.ReadAllText(host.GraceTokenPath));

        tokens.RemoveToken();

        Assert.Null(tokens.GetToken());
    }

    [Fact]
    public void WindowsStorage_KeepsUserAndMachineKeysAndTheGraceTokenInTheRegistry()
    {
        // Keys and token share one RegistryStorage, so the last check confirms that removing the
        // token leaves the user key in place.
        var registryStorage = new RegistryStorage(new InMemoryRegistryProvider());
        ILicenseKeyStorage keys = new Windows.LicenseKeyStorage(registryStorage);
        IGracePeriodTokenStorage tokens = new Windows.GracePeriodTokenStorage(registryStorage);

        Assert.Null(keys.GetUserLicense());
        Assert.Null(tokens.GetToken());

        keys.SaveUserLicense("user-key");
        keys.SaveMachineDefaultLicense(null!);
        tokens.SaveToken("token");

        Assert.Equal("user-key", keys.GetUserLicense());
        // The null machine key saved earlier reads back as an empty string.
        Assert.Equal(string.Empty, keys.GetMachineDefaultLicense());
        Assert.Equal("token", tokens.GetToken());

        tokens.RemoveToken();

        Assert.Null(tokens.GetToken());
        Assert.Equal("user-key", keys.GetUserLicense());
    }
}
