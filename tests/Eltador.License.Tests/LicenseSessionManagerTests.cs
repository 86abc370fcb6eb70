/*
 * Tests LicenseSessionManager's handle counting. An offline key starts a session checked locally,
 * and each GenerateLicenseSession call hands out a handle. OnDispose fires with the final status
 * only once the last open handle is disposed. An online key goes to the retired service call,
 * which throws.
 */
using Eltador.License.Dto;

namespace Eltador.License.Tests;

public class LicenseSessionManagerTests
{
    [Fact]
    public async Task OfflineSession_StartsAndEndsWhenItsLastHandleIsDisposed()
    {
        using var host = new TestHost();
        var manager = host.Resolve<LicenseSessionManager>();
        LicenseStatus? endStatus = null;
        manager.OnDispose += (_, status) => endStatus = status;

        var started = await manager.StartSessionAsync(LicenseInformationProviderTests.TamperedOfflineKey, isOfflineLicenseKey: true);
        var first = manager.GenerateLicenseSession();
        var second = manager.GenerateLicenseSession();
        await first.DisposeAsync();

        Assert.Equal(LicenseError.Invalid, started.Error);
        Assert.True(first.IsExpired);
        Assert.False(second.IsExpired);
        Assert.Equal(LicenseInformationProviderTests.TamperedOfflineKey, second.LicenseKey);
        // One handle is still open, so the session has not ended and OnDispose has not fired.
        Assert.Null(endStatus);
        // Disposing a handle a second time throws ObjectDisposedException straight out of
        // DisposeAsync, before any task is returned, hence Assert.Throws rather than ThrowsAsync.
        Assert.Throws<ObjectDisposedException>(() => { _ = first.DisposeAsync(); });

        await second.DisposeAsync();

        Assert.Equal(LicenseError.Invalid, endStatus?.Error);
        // Once the last handle is disposed, OnDispose fires with the Invalid status from the
        // start, and the handle's members throw ObjectDisposedException.
        Assert.Throws<ObjectDisposedException>(() => second.LicenseKey);
    }

    [Fact]
    public async Task OnlineSession_ReachesTheRetiredSessionCall()
    {
        using var host = new TestHost();

        await Assert.ThrowsAsync<InvalidOperationException>(() => host.Resolve<LicenseSessionManager>().StartSessionAsync("user-key", isOfflineLicenseKey: false));
    }
}
