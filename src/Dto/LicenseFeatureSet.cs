namespace Eltador.License.Dto;

/// <summary>
/// The features a license opens. Eltador is the full set.
/// </summary>
public enum LicenseFeatureSet
{
    None = 0,
    Basic,
    Trial,
    Full,
    Eltador = Full,
}
