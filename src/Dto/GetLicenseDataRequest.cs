namespace Eltador.License.Dto;

public class GetLicenseDataRequest
{
    /// <summary>
    /// Empty for the trial license.
    /// </summary>
    public string LicenseKey { get; set; } = string.Empty;

    public byte[] Fingerprint { get; set; } = [];

    public LicenseClientMetadata Metadata { get; set; } = new();
}
