/*
 * Builds the license status and data objects used when no server response can be used. It covers
 * single-seat data for offline and grace keys, empty Undefined data, and a status derived only
 * from an error code.
 */
namespace Eltador.License;

using Eltador.License.Dto;

internal static class LicenseInformationHelper
{
    public static LicenseData GetOfflineLicenseData(OfflineKeyData offlineKeyData)
    {
        // The creation and last-issued dates both come from IssuedAt.
        return new LicenseData
        {
            Type = LicenseType.Offline,
            TotalSeatsCount = 1,
            CreationDateUtc = offlineKeyData.IssuedAt,
            LastIssuedDateUtc = offlineKeyData.IssuedAt,
            ExpirationDateUtc = offlineKeyData.Expires,
            Metadata = offlineKeyData.Metadata,
        };
    }

    public static LicenseData GetGracePeriodLicenseData(GracePeriodKeyData gracePeriodKeyData)
    {
        // Matches the offline data except that Type is Grace and no metadata is copied.
        return new LicenseData
        {
            Type = LicenseType.Grace,
            TotalSeatsCount = 1,
            CreationDateUtc = gracePeriodKeyData.IssuedAt,
            LastIssuedDateUtc = gracePeriodKeyData.IssuedAt,
            ExpirationDateUtc = gracePeriodKeyData.Expires
        };
    }

    public static LicenseData GetUndefinedLicenseData()
    {
        return new LicenseData
        {
            Type = LicenseType.Undefined,
        };
    }

    public static LicenseStatus GetLicenseStatus(LicenseError licenseError)
    {
        // LicenseError.None gives a status that holds the seat, counts one seat as used and grants
        // the full feature set. Any other error gives no seat, zero seats used, the Basic feature
        // set and that error.
        if (licenseError == LicenseError.None)
        {
            return new LicenseStatus
            {
                OccupiesSeat = true,
                UsedSeatsCount = 1,
                FeatureSet = LicenseFeatureSet.Eltador,
                Error = LicenseError.None
            };
        }
        else
        {
            return new LicenseStatus
            {
                OccupiesSeat = false,
                UsedSeatsCount = 0,
                FeatureSet = LicenseFeatureSet.Basic,
                Error = licenseError
            };
        }
    }
}
