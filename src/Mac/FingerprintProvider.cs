/*
 * Produces the macOS machine fingerprint by reading the platform UUID property at the root of the
 * IOKit service plane. It hashes that string's UTF-8 bytes with SHA-256, giving 32 bytes. Because
 * of its platform attribute, the module registers it only on macOS.
 */
using System.Runtime.Versioning;
using Eltador.MacInterop;
using static Eltador.MacInterop.IOKit;

namespace Eltador.License.Mac;

[SupportedOSPlatform("macos")]
internal class FingerprintProvider : IFingerprintProvider
{
    private const string IOServicePlane = "IOService:/";
    private const string PlatformUUIDKey = "IOPlatformUUID";

    public byte[] GetFingerprint()
    {
        return Hash(GetMachineGuid());
    }

    private static string GetMachineGuid()
    {
        var rootRegistry = RegistryEntryFromPath(MainPort, IOServicePlane);
        return (string)RegistryEntryCreateCFProperty(rootRegistry, (CoreFoundation.String)PlatformUUIDKey, 0, 0);
    }

    private static byte[] Hash(string str)
    {
        return System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(str));
    }
}
