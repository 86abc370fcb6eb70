namespace Eltador.License.Dto;

public class GetLicenseDataResponse
{
    public string LicenseId { get; set; } = string.Empty;

    public LicenseStatus LicenseStatus { get; set; } = new();

    /// <summary>
    /// Null when the service knows no license for the key.
    /// </summary>
    public LicenseData? LicenseData { get; set; }

    /// <summary>
    /// Signed token for offline use when the service cannot be reached; null or empty for none.
    /// </summary>
    public string? GracePeriodToken { get; set; }

    public DateTime ServerUtcNow { get; set; }
}
