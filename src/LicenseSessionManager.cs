/*
 * Keeps one license session alive for a key, either online through the license client or offline
 * by validating an offline key locally, and re-checks it on a timer that raises OnHeartbeat with
 * each new status. The timer interval follows the session's expiry: for online sessions it is the
 * remaining time minus a safety margin and random jitter, it is five minutes when the server asks
 * for polling, and it is always clamped to between one second and one day. Callers take
 * reference-counted ILicenseSession handles, and disposing the last handle disposes the manager,
 * which ends the session and raises OnDispose.
 */
using Eltador.License.Dto;
using Eltador.License.Utils;
using Eltador.Time;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace Eltador.License;

internal sealed class LicenseSessionManager : IAsyncDisposable
{
    private readonly ILogger _logger;
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly LicenseClientWrapper _licenseClient;
    private readonly IFingerprintProvider _fingerprintProvider;
    private readonly IClientLicenseCrypto _clientLicenseCrypto;

    /// <summary>
    /// Created stopped; it runs only after a session sets an interval, and each tick refreshes the
    /// session.
    /// </summary>
    private readonly Timer _timer;
    /// <summary>
    /// Lets only one EndSessionAsync run at a time, so a server session key is ended only once.
    /// </summary>
    private readonly SemaphoreSlim _semaphore;
    /// <summary>
    /// Server-issued key of the current online session. It is null when no session is open, which
    /// makes UpdateSessionAsync start a new one.
    /// </summary>
    private string? _sessionKey;
    private bool _isOfflineSession;
    /// <summary>
    /// Number of live ILicenseSession handles; reaching zero disposes the manager.
    /// </summary>
    private int _sessionCount;

    /// <summary>
    /// Set once disposal starts and shared by every DisposeAsync call. While it is non-null, every
    /// handle reports itself expired.
    /// </summary>
    private Task? _disposeTask;
    private readonly object _disposeLock = new();

    private static readonly TimeSpan DefaultPingInterval = TimeSpan.FromMinutes(5);
    private static readonly TimeSpan MinPingInterval = TimeSpan.FromSeconds(1);
    private static readonly TimeSpan MaxPingInterval = TimeSpan.FromDays(1);
    /// <summary>
    /// Subtracted from an online session's remaining time so the renewal ping arrives before
    /// expiry, even with network delay and jitter.
    /// </summary>
    private static readonly TimeSpan NetworkSafetyInterval = TimeSpan.FromSeconds(30);
    private static readonly TimeSpan RandomizationInterval = TimeSpan.FromSeconds(30);

    public LicenseSessionManager(
        ILogger logger,
        IDateTimeProvider dateTimeProvider,
        LicenseClientWrapper licenseClient,
        IFingerprintProvider fingerprintProvider,
        IClientLicenseCrypto clientLicenseCrypto)
    {
        _logger = logger;
        _dateTimeProvider = dateTimeProvider;
        _licenseClient = licenseClient;
        _fingerprintProvider = fingerprintProvider;
        _clientLicenseCrypto = clientLicenseCrypto;

        // Infinite due time and period keep the timer idle until ChangeTimerInterval is called.
        _timer = new Timer(Timer_OnTick, null, Timeout.Infinite, Timeout.Infinite);
        _semaphore = new SemaphoreSlim(1,1);
    }

    public string? LicenseKey { get; private set; }

    public event EventHandler<LicenseStatus>? OnDispose;
    public event EventHandler<LicenseStatus>? OnHeartbeat;

    public async Task<LicenseStatus> StartSessionAsync(string licenseKey, bool isOfflineLicenseKey)
    {
        // An open online session is ended before the new one starts. An error from ending it is
        // only logged and does not stop the new start.
        if (_sessionKey != null)
        {
            var licenseStatus = await EndSessionAsync().ConfigureAwait(false);
            if (licenseStatus.Error != LicenseError.None)
            {
                _logger.LogWarning($"License session was not ended correctly with an error: {licenseStatus.Error}");
            }
        }

        // Stored before either path so that later offline checks and timer-driven restarts reuse
        // this key.
        LicenseKey = licenseKey;
        _isOfflineSession = isOfflineLicenseKey;

        if (_isOfflineSession)
        {
            return StartOrContinueOfflineSession();
        }

        var session = await _licenseClient.StartSessionAsync(licenseKey).ConfigureAwait(false);
        UpdateOnlineSession(session);

        return session.LicenseStatus;
    }

    public async Task<LicenseStatus> UpdateSessionAsync()
    {
        if (_isOfflineSession)
        {
            return StartOrContinueOfflineSession();
        }

        if (_sessionKey == null)
        {
            // No server key yet, for example after EndSessionAsync, means a fresh session is
            // started with the stored key. This needs StartSessionAsync to have run once.
            return await StartSessionAsync(LicenseKey!, _isOfflineSession).ConfigureAwait(false);
        }

        var session = await _licenseClient.ContinueSessionAsync(_sessionKey).ConfigureAwait(false);
        UpdateOnlineSession(session);

        return session.LicenseStatus;
    }

    public async Task<LicenseStatus> EndSessionAsync()
    {
        if (_isOfflineSession)
        {
            return EndOfflineSession();
        }

        // Waits at most ten seconds for another ending call to finish, then gives up with
        // TimeoutException.
        if (!await _semaphore.WaitAsync(TimeSpan.FromSeconds(10)).ConfigureAwait(false))
        {
            throw new TimeoutException();
        }


        try
        {
            if (_sessionKey != null)
            {
                // If the server call throws, the timer keeps running and the key is kept; the
                // finally block still releases the semaphore.
                var result = await _licenseClient.EndSessionAsync(_sessionKey).ConfigureAwait(false);
                _timer.Change(Timeout.Infinite, Timeout.Infinite);
                _sessionKey = null;
                return result;
            }
        }
        finally
        {
            _semaphore.Release();
        }


        // With no open online session there is nothing to end, so success is reported.
        return LicenseInformationHelper.GetLicenseStatus(LicenseError.None);
    }

    private void Timer_OnTick(object? state)
    {

        // The timer callback can't await, so a continuation logs any fault instead of letting it
        // go unobserved.
        ContinueSessionAsync().ContinueWith(t =>
        {
            _logger.LogException(t.Exception!);
        }, TaskContinuationOptions.OnlyOnFaulted);
    }

    private async Task ContinueSessionAsync()
    {

        var result = await UpdateSessionAsync().ConfigureAwait(false);

        OnHeartbeat?.Invoke(this, result);
    }

    private void UpdateOnlineSession(LicenseSessionInformation sessionInformation)
    {
        // A response without a key keeps the existing one.
        if (sessionInformation.SessionKey != null)
        {
            _sessionKey = sessionInformation.SessionKey;
        }

        // When the server asks for polling, the timer pings every five minutes without jitter
        // instead of following the expiry.
        if (sessionInformation.LicenseStatus.Error == LicenseError.PollRequired)
        {
            ChangeTimerInterval(DefaultPingInterval, false);
            return;
        }

        // An expiry that is not in the future leaves the timer unchanged.
        if (sessionInformation.SessionValidUntil > _dateTimeProvider.UtcNow)
        {
            ChangeTimerInterval(sessionInformation.SessionValidUntil, true);
        }
    }

    private LicenseStatus StartOrContinueOfflineSession()
    {
        var (status, sessionValidUntil) = GetOfflineSessionData();

        // Offline keys are re-validated at their expiry time without jitter. An invalid key gives
        // DateTime.MaxValue, which the one-day cap turns into a daily re-check.
        ChangeTimerInterval(sessionValidUntil, false);

        return status;
    }

    private LicenseStatus EndOfflineSession()
    {
        var (status, _) = GetOfflineSessionData();

        // Stops the timer; the validation only supplies the status to return.
        _timer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);

        return status;
    }

    private (LicenseStatus Status, DateTime SessionValidUntil) GetOfflineSessionData()
    {
        var fingerprint = _fingerprintProvider.GetFingerprint();

        // Validates the stored key against this machine's fingerprint; the expiry is read only
        // when validation succeeds.
        var error = _clientLicenseCrypto.ParseAndValidateLicenseKey<OfflineKeyData>(LicenseKey!, fingerprint, out var offlineKeyData);

        var sessionValidUntil = error == LicenseError.None ? offlineKeyData.Expires : DateTime.MaxValue;

        return (LicenseInformationHelper.GetLicenseStatus(error), sessionValidUntil);
    }

    private void ChangeTimerInterval(DateTime sessionValidUntil, bool randomizeTimerInterval)
    {
        ChangeTimerInterval(sessionValidUntil - _dateTimeProvider.UtcNow, randomizeTimerInterval);
    }

    private void ChangeTimerInterval(TimeSpan sessionDuration, bool randomizeTimerInterval)
    {
        var timeSpan = CalculatePingInterval(sessionDuration, randomizeTimerInterval);
        // Using the same value as due time and period keeps the timer firing at that interval
        // until it is changed.
        _timer.Change(timeSpan, timeSpan);
    }

    public ValueTask DisposeAsync()
    {
        lock (_disposeLock)
        {
            // The lock with EnsureInitialized starts DisposeInternalAsync only once, and later
            // calls get the same task.
            return new ValueTask(LazyInitializer.EnsureInitialized(ref _disposeTask, DisposeInternalAsync));
        }
    }

    private async Task DisposeInternalAsync()
    {
        // Disposing while handles are still open is allowed but logged as critical.
        if (_sessionCount != 0)
        {
            var message = $"Session manager disposed while still having {_sessionCount} active sessions!";
            _logger.LogCritical(message);
        }

        // Any failure, including one from ending the session, is logged and not rethrown. The
        // timer and semaphore are disposed only when ending succeeds.
        try
        {
            var result = await EndSessionAsync().ConfigureAwait(false);
            _timer.Dispose();
            _semaphore.Dispose();

            OnDispose?.Invoke(this, result);
        }
        catch (Exception exception)
        {
            _logger.LogException(exception);
        }
    }

    /// <summary>
    /// Example with randomization: a session valid for 10 minutes loses 0–30 s of jitter and a 30 s
    /// margin, giving between 9:00 and 9:30. Results are clamped to between 1 s and 1 day, so a
    /// negative span becomes 1 s and three days becomes one day.
    /// </summary>
    private static TimeSpan CalculatePingInterval(TimeSpan licenseAliveTime, bool randomizeTimerInterval)
    {
        var pingInterval = licenseAliveTime;

        if (randomizeTimerInterval)
        {
            var rnd = new Random();

            pingInterval -= TimeSpan.FromSeconds(rnd.NextDouble() * RandomizationInterval.TotalSeconds);
            pingInterval -= NetworkSafetyInterval;
        }

        if (pingInterval > MaxPingInterval)
        {
            return MaxPingInterval;
        }

        if (pingInterval < MinPingInterval)
        {
            return MinPingInterval;
        }

        return pingInterval;
    }

    public ILicenseSession GenerateLicenseSession()
    {
        // Each handle adds one to the count that EndLicenseSessionAsync decrements.
        Interlocked.Increment(ref _sessionCount);

        return new LicenseSession(this);
    }

    private ValueTask EndLicenseSessionAsync()
    {
        // Done under the dispose lock so a handle can't release after disposal has begun. C# locks
        // are reentrant, so calling DisposeAsync inside does not deadlock. Example: two handles
        // give a count of 2; disposing one leaves 1, and disposing the other reaches 0 and
        // disposes the manager.
        lock(_disposeLock)
        {
            if (_disposeTask != null)
            {
                // A handle disposed after the manager began disposing throws instead of
                // decrementing.
                throw new ObjectDisposedException(null);
            }

            return Interlocked.Decrement(ref _sessionCount) == 0 ? DisposeAsync() : ValueTask.CompletedTask;
        }
    }

    private sealed class LicenseSession : ILicenseSession
    {
        private readonly LicenseSessionManager _manager;
        /// <summary>
        /// Holds 0 or 1 and is switched with Interlocked, so only the first DisposeAsync releases
        /// the handle's share and later calls throw.
        /// </summary>
        private int _disposed;

        [MemberNotNullWhen(false, nameof(LicenseKey))]
        public bool IsExpired => _disposed != 0 || _manager._disposeTask != null;

        public string? LicenseKey
        {
            get
            {
                // Reading the key after expiry throws ObjectDisposedException instead of returning
                // the manager's current key.
                if (IsExpired)
                {
                    throw new ObjectDisposedException(null);
                }

                return _manager.LicenseKey;
            }
        }


        public LicenseSession(LicenseSessionManager manager)
        {
            _manager = manager;
        }

        public ValueTask DisposeAsync()
        {
            if (Interlocked.CompareExchange(ref _disposed, 1, 0) != 0)
            {
                throw new ObjectDisposedException(null);
            }

            return _manager.EndLicenseSessionAsync();
        }
    }
}
