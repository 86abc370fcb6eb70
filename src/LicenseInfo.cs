/*
 * A mutable record of one license: its key, server id, status, data and storage location. Its
 * defaults read as error-free but of Undefined type until filled in.
 */
namespace Eltador.License;

using Eltador.License.Dto;

/// <summary>
/// Information about a license including its key and any extra information.
/// </summary>
public class LicenseInfo
{
    public LicenseKeyStorageLocation LicenseKeyStorageLocation { get; set; }

    public LicenseInfo Clone()
    {
        // Shallow copy: the clone shares the original's LicenseStatus object, so changing that
        // object's fields affects both.
        return (LicenseInfo)MemberwiseClone();
    }

    public string LicenseId { get; set; } = string.Empty;

    public string LicenseKey { get; set; } = string.Empty;

    public LicenseStatus LicenseStatus { get; set; } = new()
    {
        Error = LicenseError.None,
        FeatureSet = LicenseFeatureSet.None
    };

    public LicenseData LicenseData { get; set; } = new()
    {
        Type = LicenseType.Undefined,
    };
}
