using Autofac;
using Eltador.License.Client;
using Eltador.License.Dto;
using Eltador.License.Stubs.Host;

namespace Eltador.License.Tests;

/// <summary>
/// A container joined as the example joins it, with the license folders in a folder of its own;
/// a test may replace registrations after the modules.
/// </summary>
internal sealed class TestHost : IDisposable
{
    private readonly IContainer _container;

    public TestHost(Action<ContainerBuilder>? configure = null)
    {
        var builder = new ContainerBuilder();
        builder.RegisterModule<LicenseModule>();
        builder.RegisterModule(new HostModule(Directory));
        configure?.Invoke(builder);
        _container = builder.Build();
    }

    public string Directory { get; } = Path.Combine(Path.GetTempPath(), "eltador-license-tests", Path.GetRandomFileName());

    public string UserKeyPath => Path.Combine(Directory, "user", "0.lic");

    public string MachineKeyPath => Path.Combine(Directory, "machine", "0.lic");

    public string GraceTokenPath => Path.Combine(Directory, "user", "1.lic");

    public T Resolve<T>() where T : notnull => _container.Resolve<T>();

    public void Write(string path, string contents)
    {
        System.IO.Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, contents);
    }

    public void Dispose()
    {
        _container.Dispose();
        if (System.IO.Directory.Exists(Directory))
        {
            System.IO.Directory.Delete(Directory, recursive: true);
        }
    }
}

/// <summary>
/// A license service of the test's own: it refuses with the given answer, or fails when given none.
/// </summary>
internal sealed class TestLicenseClient(GetLicenseDataResponse? refusal = null) : ILicenseClient
{
    public Task<GetLicenseDataResponse> GetLicenseDataAsync(GetLicenseDataRequest request)
    {
        return refusal is null ? throw new HttpRequestException("License service unreachable") : Task.FromResult(refusal);
    }

    public Task<ConvertCryptoLicenseKeyResponse> ConvertCryptoLicenseKeyAsync(ConvertCryptoLicenseKeyRequest request)
    {
        throw new HttpRequestException("License service unreachable");
    }
}
