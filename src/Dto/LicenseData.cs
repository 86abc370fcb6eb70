namespace Eltador.License.Dto;

/// <summary>
/// What a license is: its type, seats, dates and metadata.
/// </summary>
public class LicenseData
{
    public LicenseType Type { get; set; }

    public LicenseFlags Flags { get; set; }

    public int TotalSeatsCount { get; set; }

    public DateTime? CreationDateUtc { get; set; }

    public DateTime? LastIssuedDateUtc { get; set; }

    public DateTime? ExpirationDateUtc { get; set; }

    public ICollection<KeyValuePair<string, string>>? Metadata { get; set; }
}
