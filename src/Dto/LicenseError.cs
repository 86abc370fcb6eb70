namespace Eltador.License.Dto;

/// <summary>
/// Why a license is not usable; None (also named Ok) means it is.
/// </summary>
public enum LicenseError
{
    None = 0,
    Ok = None,
    Internal,
    Invalid,
    Expired,
    UsedElsewhere,
    StorageError,
    PollRequired,
}
