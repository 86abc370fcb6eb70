namespace Eltador.License.Dto;

/// <summary>
/// The kind of license. Fixed is the fixed-seat Standard license.
/// </summary>
public enum LicenseType
{
    Undefined = 0,
    Standard,
    Fixed = Standard,
    Professional,
    AcademicStandard,
    Trial,
    Offline,
    Grace,
    Expiring,
}
