/*
 * Registers with Autofac each IFingerprintProvider implementation in this assembly that the
 * running operating system supports, exposing it under its interfaces; LicenseModule reuses the
 * platform filter.
 */
using System.Runtime.Versioning;
using Autofac;
using System.Reflection;

namespace Eltador.License;

public class FingerprintProviderModule : Autofac.Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterAssemblyTypes(typeof(FingerprintProviderModule).Assembly)
            .Where(t => t.IsAssignableTo<IFingerprintProvider>() && SupportsCurrentOperatingSystem(t))
            .AsImplementedInterfaces();
    }

    protected static bool SupportsCurrentOperatingSystem(Type type)
    {
        var attributes = type.GetCustomAttributes<SupportedOSPlatformAttribute>();
        // A type with no SupportedOSPlatform attribute passes on every system; otherwise at least
        // one listed platform must match.
        return !attributes.Any() || attributes.Any(a => OperatingSystem.IsOSPlatform(a.PlatformName));
    }
}
