/*
 * Registers the fingerprint providers through its base module first. It then scans this assembly
 * for types that are not SafeHandle and that support the current OS, registering each as itself
 * and its interfaces. Later explicit registrations give chosen types single-instance lifetime or a
 * narrower service, and the registry types are added only on Windows.
 */
using Autofac;
using Eltador.License.Utils;
using Eltador.Registry;
using System.Runtime.InteropServices;

namespace Eltador.License;

public class LicenseModule : FingerprintProviderModule
{
    protected override void Load(ContainerBuilder builder)
    {
        base.Load(builder);

        builder.RegisterAssemblyTypes(typeof(LicenseModule).Assembly)
            .Where(t => !t.IsAssignableTo<SafeHandle>() && SupportsCurrentOperatingSystem(t))
            .AsSelf()
            .AsImplementedInterfaces();
        // Autofac makes the last registration of a service its default, so these lines take
        // precedence over the assembly scan above.
        builder.RegisterType<LicenseDateTimeProvider>().SingleInstance().AsSelf().AsImplementedInterfaces();
        builder.RegisterType<LicenseClientWrapper>().SingleInstance();
        builder.RegisterType<EltadorLicense>().SingleInstance().As<IEltadorLicense>();
        builder.RegisterType<ClientLicenseCrypto>().As<IClientLicenseCrypto>();
        builder.RegisterType<ClientHttpCrypto>().As<IClientHttpCrypto>();
        builder.RegisterType<CertificateProvider>().SingleInstance().As<ICertificateProvider>();

        if (OperatingSystem.IsWindows())
        {
            builder.RegisterType<RegistryStorage>();
            builder.RegisterType<NativeRegistryProvider>().As<IRegistryProvider>().SingleInstance();
        }
    }
}
