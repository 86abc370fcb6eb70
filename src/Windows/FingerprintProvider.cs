/*
 * Produces the Windows machine fingerprint from three sources: the product UUID from WMI, the
 * MachineGuid registry value under the local machine, and the hostname. The two GUIDs are joined
 * and XORed with a SHA-256 hash of the hostname, so a change in any source changes the result. The
 * failures these methods catch give Guid.Empty or an empty hostname instead.
 */
using System.Runtime.Versioning;
using Eltador.Registry;

namespace Eltador.License.Windows;

[SupportedOSPlatform("windows")]
internal class FingerprintProvider : IFingerprintProvider
{
    private const string SoftwareMicrosoftCryptoPath = @"SOFTWARE\Microsoft\Cryptography";
    private const string MachineKeyName = "MachineGuid";
    private readonly IRegistryProvider _registryProvider;
    private readonly ISystemInfoProvider _systemInfoProvider;
    private readonly ILogger _logger;

    public FingerprintProvider(IRegistryProvider registryProvider, ISystemInfoProvider systemInfoProvider, ILogger logger)
    {
        _registryProvider = registryProvider;
        _systemInfoProvider = systemInfoProvider;
        _logger = logger;
    }

    public byte[] GetFingerprint()
    {
        var hostnameHash = Hash(GetHostname());
        var systemUuid = GetSystemUuid().ToByteArray();
        var machineGuid = GetMachineGuid().ToByteArray();
        // The two GUIDs give 16 + 16 = 32 bytes, which matches the 32-byte hash, so the XOR is 32
        // bytes; Zip would stop at the shorter input if the lengths ever differed.
        return Xor(systemUuid.Concat(machineGuid), hostnameHash);
    }

    public static byte[] Xor(IEnumerable<byte> bytesA, IEnumerable<byte> bytesB)
    {
        return bytesA.Zip(bytesB, (a, b) => (byte)(a ^ b)).ToArray();
    }

    private string GetHostname()
    {
        try
        {
            return _systemInfoProvider.MachineName;
        }
        catch (InvalidOperationException)
        {
            _logger.LogWarning("Hostname not found");
            return string.Empty;
        }
    }

    private Guid GetSystemUuid()
    {
        var mos = new System.Management.ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_ComputerSystemProduct");
        System.Management.ManagementBaseObject item;
        try
        {
            item = mos.Get().OfType<System.Management.ManagementBaseObject>().FirstOrDefault();
        }
        catch (System.Management.ManagementException exception)
        {
            _logger.LogException(exception);
            return Guid.Empty;
        }

        // A missing row, or a UUID that does not parse as a GUID, yields Guid.Empty, just as a
        // failed WMI query does.
        if (item is not null && Guid.TryParse((string)item.Properties["UUID"].Value, out var uuid))
        {
            return uuid;
        }

        return Guid.Empty;
    }

    private Guid GetMachineGuid()
    {
        // Guid.Empty is returned when the subkey cannot be opened or the value is missing or not a
        // GUID string.
        if (_registryProvider.GetLocalMachine().TryOpenSubKey(SoftwareMicrosoftCryptoPath, out var key) && Guid.TryParse(key.GetValue(MachineKeyName) as string, out var machineGuid))
        {
            return machineGuid;
        }

        return Guid.Empty;
    }

    private static byte[] Hash(string str)
    {
        return System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(str));
    }
}
