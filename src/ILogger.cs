namespace Eltador;

/// <summary>
/// The host application's log.
/// </summary>
public interface ILogger
{
    void LogException(Exception exception);

    void LogWarning(string message);

    void LogDebug(string message);

    void LogCritical(string message);
}
