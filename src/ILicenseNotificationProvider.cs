/*
 * Contract for handling a license notification asynchronously, with the outcome reported as a
 * boolean.
 */
using System.Threading.Tasks;

namespace Eltador.License;

public interface ILicenseNotificationProvider
{
    Task<bool> HandleLicenseNotificationAsync();
}
