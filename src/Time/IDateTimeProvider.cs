/*
 * Gives the current UTC time; ClientLicenseCrypto compares key expiry against it.
 */
namespace Eltador.Time;

public interface IDateTimeProvider
{
    DateTime UtcNow { get; }
}
