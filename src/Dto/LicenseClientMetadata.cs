namespace Eltador.License.Dto;

/// <summary>
/// Describes the client with every request to the license service.
/// </summary>
public class LicenseClientMetadata
{
    public string Cad { get; set; } = string.Empty;

    public string EltadorVersion { get; set; } = string.Empty;

    public string MachineName { get; set; } = string.Empty;

    public string UserName { get; set; } = string.Empty;

    public bool IsMac { get; set; }
}
