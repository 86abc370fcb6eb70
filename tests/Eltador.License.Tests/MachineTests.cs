/*
 * Tests the license clock and the two fingerprint sources. The clock is set from a server time,
 * the Mac provider hashes the platform id, and the Windows XOR helper combines byte arrays.
 */
using System.Security.Cryptography;
using System.Text;

namespace Eltador.License.Tests;

public class MachineTests
{
    [Fact]
    public void LicenseClock_RunsOnFromTheLastServerTimeAndRefusesOtherThanUtc()
    {
        using var host = new TestHost();
        var clock = host.Resolve<LicenseDateTimeProvider>();
        var serverTime = new DateTime(2031, 5, 1, 12, 0, 0, DateTimeKind.Utc);

        clock.SetCurrentTime(serverTime);

        // The clock keeps running on from the set server time, so reading it just after setting
        // falls within a minute of it.
        Assert.InRange(clock.UtcNow, serverTime, serverTime.AddMinutes(1));
        Assert.Throws<ArgumentException>(() => clock.SetCurrentTime(DateTime.Now));
        // Local time and an Unspecified-kind time are both refused with ArgumentException, which
        // leaves Utc as the only kind the clock accepts.
        Assert.Throws<ArgumentException>(() => clock.SetCurrentTime(new DateTime(2031, 5, 1)));
    }

    [Fact]
    public void MacFingerprint_IsTheSha256OfThePlatformUuid()
    {
        using var host = new TestHost();
        // The platform id is read from /etc/machine-id and trimmed before hashing, so this test
        // needs that file to exist.
        var platformUuid = File.ReadAllText("/etc/machine-id").Trim();

        Assert.Equal(SHA256.HashData(Encoding.UTF8.GetBytes(platformUuid)), host.Resolve<IFingerprintProvider>().GetFingerprint());
    }

    [Fact]
    public void WindowsFingerprintXor_IsAsLongAsTheShorterInput()
    {
        // 101 XOR 011 gives 110 and 001 XOR 010 gives 011. The first input's third byte has no
        // partner and is dropped, so the result has two bytes.
        Assert.Equal(new byte[] { 0b110, 0b011 }, Windows.FingerprintProvider.Xor([0b101, 0b001, 0b111], [0b011, 0b010]));
    }
}
