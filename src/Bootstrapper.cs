/*
 * Registers the license library's types in an Autofac container. It scans this assembly first,
 * then adds explicit registrations that set lifetimes and service mappings, and adds registry
 * access only on Windows. Both the scan and the fingerprint registration skip types whose platform
 * attributes exclude the running OS.
 */
using Autofac;
using Eltador.Registry;
using Eltador.License.Utils;
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Eltador.License;

public static class Bootstrapper
{
    public static void RegisterLicenseTypes(this ContainerBuilder builder)
    {
        // Scans this assembly's types, leaving out SafeHandle subclasses and types built for
        // another OS, and exposes each kept type as itself and as its interfaces.
        builder.RegisterAssemblyTypes(typeof(Bootstrapper).Assembly)
            .Where(t => !t.IsAssignableTo<SafeHandle>() && SupportsCurrentOperatingSystem(t))
            .AsSelf()
            .AsImplementedInterfaces();

        // Autofac resolves a service to its last registration by default. These explicit
        // registrations come after the scan, so they take precedence and make the shared services
        // single instances.
        builder.RegisterType<LicenseDateTimeProvider>()
            .SingleInstance()
            .AsSelf()
            .AsImplementedInterfaces();

        builder.RegisterType<LicenseClientWrapper>()
            .SingleInstance();

        builder.RegisterType<EltadorLicense>()
            .SingleInstance()
            .As<IEltadorLicense>();

        builder.RegisterType<ClientLicenseCrypto>()
            .As<IClientLicenseCrypto>();

        builder.RegisterType<ClientHttpCrypto>()
            .As<IClientHttpCrypto>();

        builder.RegisterType<CertificateProvider>()
            .SingleInstance()
            .As<ICertificateProvider>();

        if (OperatingSystem.IsWindows())
        {
            builder.RegisterType<RegistryStorage>();
            builder.RegisterType<NativeRegistryProvider>()
                .As<IRegistryProvider>();
        }
    }

    public static void RegisterFingerprintProvider(this ContainerBuilder builder)
    {
        builder.RegisterAssemblyTypes(typeof(Bootstrapper).Assembly)
            .Where(t => t.IsAssignableTo<IFingerprintProvider>() && SupportsCurrentOperatingSystem(t))
            .AsImplementedInterfaces();
    }

    /// <summary>
    /// A type with no SupportedOSPlatform attribute counts as supported. Otherwise one matching
    /// platform is enough, so a type marked only for windows is skipped on Linux.
    /// </summary>
    private static bool SupportsCurrentOperatingSystem(Type type)
    {
        var attributes = type.GetCustomAttributes<System.Runtime.Versioning.SupportedOSPlatformAttribute>();

        return !attributes.Any() || attributes.Any(a => OperatingSystem.IsOSPlatform(a.PlatformName));
    }
}
