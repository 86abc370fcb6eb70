/*
 * Keeps a UTC clock equal to the last synced time plus the Stopwatch time since that sync. It is
 * seeded from the local clock until a server time is set.
 */
namespace Eltador.License;

using System;
using System.Diagnostics;
using Eltador.Time;

internal class LicenseDateTimeProvider : IDateTimeProvider
{
    private readonly Stopwatch _stopwatch;

    private DateTime _syncDateTime;

    public DateTime UtcNow => GetCurrentTime();

    public LicenseDateTimeProvider()
    {
        _stopwatch = new Stopwatch();

        SetCurrentTime(DateTime.UtcNow);
    }

    public void SetCurrentTime(DateTime currentTime)
    {
        if (currentTime.Kind != DateTimeKind.Utc)
        {
            throw new ArgumentException("DateTime should be in UTC format", nameof(currentTime));
        }

        _syncDateTime = currentTime;
        _stopwatch.Restart();
    }

    private DateTime GetCurrentTime()
    {
        // Example: after a sync to server time T, UtcNow returns T plus 90 seconds when 90 seconds
        // have passed, even if the system clock changes meanwhile.
        return _syncDateTime + _stopwatch.Elapsed;
    }
}
