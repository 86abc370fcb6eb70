// Stand-in for the host application's log: writes to the console's error stream.
namespace Eltador.License.Stubs.Host;

internal class ConsoleLogger : ILogger
{
    public void LogException(Exception exception) => Console.Error.WriteLine($"[error] {exception}");

    public void LogWarning(string message) => Console.Error.WriteLine($"[warning] {message}");

    public void LogDebug(string message) => Console.Error.WriteLine($"[debug] {message}");

    public void LogCritical(string message) => Console.Error.WriteLine($"[critical] {message}");
}
