// Stand-in for the host application's own registrations: its services, the client of the license
// service, and, on a machine that is neither Windows nor macOS, the library's macOS storage and
// fingerprint, which run there on files and the IOKit stand-in.
using Autofac;

namespace Eltador.License.Stubs.Host;

public class HostModule : Autofac.Module
{
    /// <summary>
    /// The setting that names the folder holding the user and machine license folders.
    /// </summary>
    public const string StorageDirectorySetting = "ELTADOR_LICENSE_DIR";

    private readonly string _storageDirectory;

    /// <summary>
    /// Without a folder, the setting's folder is used, else one in the user's application data.
    /// </summary>
    public HostModule(string? storageDirectory = null)
    {
        _storageDirectory = storageDirectory
            ?? Environment.GetEnvironmentVariable(StorageDirectorySetting)
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Eltador", "License");
    }

    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterType<ConsoleLogger>().As<ILogger>().SingleInstance();
        builder.RegisterType<VersionProvider>().As<IVersionProvider>();
        builder.RegisterType<SystemInfoProvider>().As<ISystemInfoProvider>();
        builder.RegisterType<FileSystemProvider>().As<FileSystem.IFileSystemProvider>();
        builder.RegisterType<WebProxyProvider>().As<Network.IWebProxyProvider>();
        builder.RegisterType<RefusingLicenseClient>().As<Client.ILicenseClient>();
        builder.RegisterInstance(new LicenseStorageDirectories(_storageDirectory)).As<Mac.ILicenseStorageDirectories>();

        if (!OperatingSystem.IsWindows() && !OperatingSystem.IsMacOS())
        {
            builder.RegisterAssemblyTypes(typeof(LicenseModule).Assembly)
                .Where(t => t.Namespace == typeof(Mac.ILicenseStorageDirectories).Namespace)
                .AsImplementedInterfaces();
        }
    }
}
