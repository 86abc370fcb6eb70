namespace Eltador.License.Dto;

/// <summary>
/// What a license is allowed right now on this machine.
/// </summary>
public class LicenseStatus
{
    public LicenseError Error { get; set; }

    public LicenseFeatureSet FeatureSet { get; set; }

    public bool OccupiesSeat { get; set; }

    public int UsedSeatsCount { get; set; }
}
