/*
 * Answers the application's license questions from the IEltadorLicense's selected license:
 * validity, type, feature set, seat use, whether it can be removed, activated or deactivated, and
 * user metadata. It also has one guard that throws when content features are unavailable. The
 * predicates build on each other: IsValid, IsFull and IsTrial feed the combined checks, so
 * changing one changes those as well.
 */
using Eltador.License.Dto;
using System.Linq;

namespace Eltador.License;

public static class EltadorLicenseExtension
{
    public static LicenseError Error(this IEltadorLicense license)
    {
        return license.SelectedLicense.LicenseStatus.Error;
    }
    public static LicenseFeatureSet FeatureSet(this IEltadorLicense license)
    {
        return license.SelectedLicense.LicenseStatus.FeatureSet;
    }

    public static LicenseType Type(this IEltadorLicense license)
    {
        // A missing LicenseData gives the enum's default value instead of throwing.
        return license.SelectedLicense.LicenseData?.Type ?? default;
    }

    public static bool OccupiesSeat(this IEltadorLicense license)
    {
        return license.SelectedLicense.LicenseStatus.OccupiesSeat;
    }

    public static bool IsValid(this IEltadorLicense license)
    {
        // UsedElsewhere still counts as valid, so a license in use on another seat passes IsValid
        // and IsFullValid.
        return license.Error() is LicenseError.None or LicenseError.UsedElsewhere;
    }

    public static bool IsFull(this IEltadorLicense license)
    {
        return license.Type() is LicenseType.Standard or LicenseType.Professional or LicenseType.AcademicStandard;
    }

    public static bool IsFullFeatureSet(this IEltadorLicense license)
    {
        return license.FeatureSet() == LicenseFeatureSet.Full;
    }

    public static bool IsTrial(this IEltadorLicense license)
    {
        return license.Type() == LicenseType.Trial;
    }

    public static bool IsTrialFeatureSet(this IEltadorLicense license)
    {
        return license.FeatureSet() == LicenseFeatureSet.Trial;
    }

    public static bool IsExpired(this IEltadorLicense license)
    {
        return license.Error() == LicenseError.Expired;
    }

    public static bool IsFullValid(this IEltadorLicense license)
    {
        return license.IsFull() && license.IsValid();
    }

    public static bool IsTrialValid(this IEltadorLicense license)
    {
        return license.IsTrial() && license.IsValid();
    }

    public static bool IsTrialExpired(this IEltadorLicense license)
    {
        return license.IsTrial() && license.IsExpired();
    }

    public static bool IsPromo(this IEltadorLicense license)
    {
        return license.SelectedLicense.LicenseData.Flags.HasFlag(LicenseFlags.IsPromotion);
    }

    public static bool CanBeUpgraded(this IEltadorLicense license)
    {
        // True unless the license has the full feature set and no error at all. A full license
        // that reports UsedElsewhere can still be upgraded.
        return license.FeatureSet() != LicenseFeatureSet.Full || license.Error() != LicenseError.None;
    }

    public static bool CanBeRemoved(this IEltadorLicense license)
    {
        return license.SelectedLicense.LicenseKeyStorageLocation == LicenseKeyStorageLocation.LocalCurrentUser;
    }

    public static bool CanBeActivated(this IEltadorLicense license)
    {
        // Activation and deactivation are mirror cases for non-promotional Standard licenses.
        // Activation needs no seat taken; deactivation needs a seat taken and a key stored for the
        // current user.
        return license.Type() == LicenseType.Standard && !license.OccupiesSeat() && !license.IsPromo();
    }

    public static bool CanBeDeactivated(this IEltadorLicense license)
    {
        return license.Type() == LicenseType.Standard && license.OccupiesSeat() && license.SelectedLicense.LicenseKeyStorageLocation == LicenseKeyStorageLocation.LocalCurrentUser && !license.IsPromo();
    }

    public static bool FixedSeatLicenseIsUsed(this IEltadorLicense license)
    {
        // Checks every license, not only the selected one.
        return license.AllLicenses.Any(l => l.LicenseData.Type == LicenseType.Standard);
    }

    public static string GetEmailAddress(this IEltadorLicense license)
    {
        return license.SelectedLicense.LicenseData.GetMetadataFieldOrDefault("EmailAddress", string.Empty);
    }

    public static string GetUserFullName(this IEltadorLicense license)
    {
        return license.SelectedLicense.LicenseData.GetMetadataFieldOrDefault("Name", string.Empty);
    }

    public static string GetLicenseInfo(this IEltadorLicense license)
    {
        return license.SelectedLicense.GetLicenseInfo();
    }

    public static string GetLicenseInfo(this LicenseInfo license)
    {
        if (license.LicenseData?.Metadata != null)
        {
            // Joins the metadata pairs in stored order. For example, Name=X and Edition=Y give
            // "Name=X#Edition=Y".
            return string.Join("#", license.LicenseData.Metadata.Select(m => m.Key + "=" + m.Value));
        }
        return string.Empty;
    }

    public static void VerifyContentFeatureAvailability(this IEltadorLicense license)
    {
        // Passes only when the license is initialized and either holds a seat or is a valid trial.
        // A valid Standard license without a seat throws.
        if (!license.IsInitialized || (!license.OccupiesSeat() && !license.IsTrialValid()))
        {
            throw new InactiveLicenseException();
        }
    }
}
