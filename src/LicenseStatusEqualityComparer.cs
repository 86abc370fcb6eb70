using Eltador.License.Dto;
using System.Collections.Generic;

namespace Eltador.License;

internal class LicenseStatusEqualityComparer : IEqualityComparer<LicenseStatus>
{
    public static LicenseStatusEqualityComparer Default => new LicenseStatusEqualityComparer();

    /// <summary>
    /// Compares only seat use, seat count, feature set and error. Other fields are ignored.
    /// </summary>
    public bool Equals(LicenseStatus x, LicenseStatus y)
    {
        if (x == null && y == null)
        {
            return true;
        }
        if (x == null || y == null)
        {
            return false;
        }

        return
            x.OccupiesSeat == y.OccupiesSeat &&
            x.UsedSeatsCount == y.UsedSeatsCount &&
            x.FeatureSet == y.FeatureSet &&
            x.Error == y.Error;
    }

    /// <summary>
    /// Returning a constant hash keeps equal statuses in the same bucket but makes every lookup
    /// linear.
    /// </summary>
    public int GetHashCode(LicenseStatus obj)
    {
        // IMPORTANT: we use equality comparer only in cases where we need extremely stable hashing over
        // different lists of distinct items. Hashing speed is not so important in our case so always
        // return 0 to force equality comparer to compare a lot but keep regularity 

        return 0;
    }
}
