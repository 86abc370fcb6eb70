/*
 * Finds a metadata value by exact, case-sensitive key with a linear scan and returns the first
 * match. It returns the default when the data, its metadata or the key is absent.
 */
using Eltador.License.Dto;

namespace Eltador.License;

public static class LicenseDataExtensions
{
    public static string GetMetadataFieldOrDefault(this LicenseData data, string metaKey, string? defaultValue = null)
    {
        if (data?.Metadata == null)
        {
            return defaultValue;
        }

        foreach (var keyValuePair in data.Metadata)
        {
            if (keyValuePair.Key == metaKey)
            {
                return keyValuePair.Value;
            }
        }

        return defaultValue;
    }
}
