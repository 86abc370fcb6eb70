/*
 * Tests LicenseClientWrapper against TestLicenseClient in three cases: a refusal answer, a service
 * that throws, and a retired call. A refusal becomes a license with no data, and its server time
 * and grace token are passed on to the clock and token storage. A thrown service error becomes an
 * Internal status.
 */
using Autofac;
using Eltador.License.Client;
using Eltador.License.Dto;

namespace Eltador.License.Tests;

public class LicenseClientWrapperTests
{
    [Fact]
    public async Task GetLicenseAsync_Refusal_RecordsTheServerTimeAndGraceToken()
    {
        var serverTime = new DateTime(2031, 5, 1, 12, 0, 0, DateTimeKind.Utc);
        var refusal = new GetLicenseDataResponse
        {
            LicenseStatus = new LicenseStatus { Error = LicenseError.UsedElsewhere },
            GracePeriodToken = "unsigned.token",
            ServerUtcNow = serverTime,
        };
        using var host = new TestHost(b => b.RegisterInstance(new TestLicenseClient(refusal)).As<ILicenseClient>());

        var license = await host.Resolve<LicenseClientWrapper>().GetLicenseAsync("user-key");

        Assert.Equal(LicenseError.UsedElsewhere, license.LicenseStatus.Error);
        Assert.Equal(LicenseType.Undefined, license.LicenseData.Type);
        // The license clock is set from ServerUtcNow and runs on from there, so the one-minute
        // window covers the time the test takes after the call.
        Assert.InRange(host.Resolve<LicenseDateTimeProvider>().UtcNow, serverTime, serverTime.AddMinutes(1));
        // The refusal's grace token is written as-is to the host's grace token file.
        Assert.Equal("unsigned.token", File.ReadAllText(host.GraceTokenPath));
    }

    [Fact]
    public async Task FailingService_GivesInternalErrorsAndNoConvertedKey()
    {
        using var host = new TestHost(b => b.RegisterInstance(new TestLicenseClient()).As<ILicenseClient>());
        var wrapper = host.Resolve<LicenseClientWrapper>();

        var license = await wrapper.GetLicenseAsync(string.Empty);

        Assert.Equal(LicenseError.Internal, license.LicenseStatus.Error);
        // A failed lookup does not claim a seat.
        Assert.False(license.LicenseStatus.OccupiesSeat);
        Assert.Equal(LicenseType.Undefined, license.LicenseData.Type);
        // Conversion returns an error and key pair; when the service fails, the key is an empty
        // string, not null.
        Assert.Equal((LicenseError.Internal, string.Empty), await wrapper.ConvertCryptoLicenseKeyAsync("crypto-key"));
    }

    [Fact]
    public async Task RetiredCalls_FailAsTheyWereRetired()
    {
        using var host = new TestHost();
        var wrapper = host.Resolve<LicenseClientWrapper>();

        var exception = await Assert.ThrowsAsync<InvalidOperationException>(() => wrapper.ActivateFixedLicenseAsync("user-key"));

        // The exact message text is asserted, so changing the message in the wrapper breaks this
        // test.
        Assert.Equal("We are now using Chaos Licensing", exception.Message);
    }
}
