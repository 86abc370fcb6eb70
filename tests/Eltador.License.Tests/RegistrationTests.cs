/*
 * Checks that the license services resolve from a container built two ways. One is TestHost, which
 * registers LicenseModule and then HostModule. The other calls the bootstrapper extension methods
 * directly before adding HostModule.
 */
using Autofac;
using Eltador.License.Stubs.Host;

namespace Eltador.License.Tests;

public class RegistrationTests
{
    [Fact]
    public async Task LicenseModule_WithHostModule_ResolvesTheLicenseAndInitializesIt()
    {
        using var host = new TestHost();

        Assert.NotNull(host.Resolve<ILicenseKeyStorageWrapper>());
        Assert.NotNull(host.Resolve<ILicenseInformationProvider>());
        Assert.NotEmpty(host.Resolve<IFingerprintProvider>().GetFingerprint());
        var license = host.Resolve<IEltadorLicense>();
        // IEltadorLicense resolves to one shared instance, so the state set by initialization is
        // seen by everyone who resolves it.
        Assert.Same(license, host.Resolve<IEltadorLicense>());

        await license.EnsureInitializedAsync();

        Assert.True(license.IsInitialized);
    }

    [Fact]
    public void Bootstrapper_WithHostModule_ResolvesTheLicenseServices()
    {
        var builder = new ContainerBuilder();
        builder.RegisterLicenseTypes();
        builder.RegisterFingerprintProvider();
        // HostModule gets the system temp folder; this test only resolves services and never
        // initializes the license.
        builder.RegisterModule(new HostModule(Path.GetTempPath()));
        using var container = builder.Build();

        Assert.NotNull(container.Resolve<IEltadorLicense>());
        Assert.NotNull(container.Resolve<ILicenseKeyStorageWrapper>());
        Assert.NotNull(container.Resolve<ILicenseInformationProvider>());
        Assert.NotNull(container.Resolve<IFingerprintProvider>());
    }
}
