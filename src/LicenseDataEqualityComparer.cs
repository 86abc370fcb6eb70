using Eltador.License.Dto;
using System.Collections.Generic;
using System.Linq;

namespace Eltador.License;

/// <summary>
/// Two null values are equal. Metadata is compared in order, so the same pairs in a different order
/// make the data unequal.
/// </summary>
internal class LicenseDataEqualityComparer : IEqualityComparer<LicenseData>
{
    public static LicenseDataEqualityComparer Default => new LicenseDataEqualityComparer();

    public bool Equals(LicenseData x, LicenseData y)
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
            x.Type == y.Type &&
            x.TotalSeatsCount == y.TotalSeatsCount &&
            x.ExpirationDateUtc == y.ExpirationDateUtc &&
            MetadataEquals(x.Metadata, y.Metadata);
    }

    private static bool MetadataEquals(ICollection<KeyValuePair<string, string>>? x, ICollection<KeyValuePair<string, string>>? y)
    {
        if (x == null && y == null)
        {
            return true;
        }
        if (x == null || y == null)
        {
            return false;
        }

        // Order matters here, and duplicate pairs are counted.
        return x.SequenceEqual(y, KeyValuePairEqualityComparer<string, string>.Default);
    }

    public int GetHashCode(LicenseData obj)
    {
        // IMPORTANT: we use equality comparer only in cases where we need extremely stable hashing over
        // different lists of distinct items. Hashing speed is not so important in our case so always
        // return 0 to force equality comparer to compare a lot but keep regularity 

        return 0;
    }
}
