namespace Eltador.License;

using System.Linq;

/// <summary>
/// Orders licenses so the preferred one comes first.
/// </summary>
internal static class LicenseInfoPrioritizer
{
    /// <summary>
    /// Order: storage location ascending, then seat holders, error-free, fixed, then most free
    /// seats; example 10 total with 7 used ranks above 5 with 1.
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
