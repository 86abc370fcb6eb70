namespace Eltador.License.Dto;

/// <summary>
/// A key that is settled on this machine without the license service.
/// </summary>
public class OfflineKeyData : KeyData
{
    public ICollection<KeyValuePair<string, string>>? Metadata { get; set; }
}
