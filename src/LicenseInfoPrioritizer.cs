namespace Eltador.License;

using System.Linq;

/// <summary>
/// Orders licenses so the preferred one comes first.
/// </summary>
internal static class LicenseInfoPrioritizer
{
    /// <summary>
    /// Order: storage location ascending, then seat holders, error-free, fixed, then most free
    /// seats; example 5 total with 1 used (4 free) ranks above 10 with 7 (3 free).
    /// </summary>
    public static LicenseInfo[] Prioritize(LicenseInfo[] licenses)
    {
        return licenses
            .OrderBy(x => x.LicenseKeyStorageLocation)
            .ThenByDescending(x => x.LicenseStatus.OccupiesSeat)
            .ThenByDescending(x => x.LicenseStatus.Error == Dto.LicenseError.None)
            .ThenByDescending(x => x.LicenseData.Type == Dto.LicenseType.Fixed)
            .ThenByDescending(x => x.LicenseData.TotalSeatsCount - x.LicenseStatus.UsedSeatsCount)
            .ToArray();
    }
}
