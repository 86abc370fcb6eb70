/*
 * Maps product features to license requirements. Exe export and standalone web output need the
 * full feature set, while screenshot, video and panorama also accept the trial set. Starting needs
 * a valid license that also holds a seat when it is Standard.
 */
using Eltador.License.Dto;

namespace Eltador.License;

public static class EltadorLicenseFeatureExtension
{
    public static bool IsExeExportAvailable(this IEltadorLicense license)
    {
        return license.IsFullFeatureSet();
    }
    public static bool IsFeatureWebStandaloneAvailable(this IEltadorLicense license)
    {
        return license.IsFullFeatureSet();
    }
    public static bool IsScreenshotAvailable(this IEltadorLicense license)
    {
        return license.IsFullFeatureSet() || license.IsTrialFeatureSet();
    }
    public static bool IsVideoAvailable(this IEltadorLicense license)
    {
        return license.IsFullFeatureSet() || license.IsTrialFeatureSet();
    }
    public static bool IsPanoramaAvailable(this IEltadorLicense license)
    {
        return license.IsFullFeatureSet() || license.IsTrialFeatureSet();
    }

    public static bool IsStartEltadorAvailable(this IEltadorLicense license)
    {
        // Non-Standard types only need to be valid here.
        return license.IsValid() && (license.Type() != LicenseType.Standard || license.OccupiesSeat());
    }
}
