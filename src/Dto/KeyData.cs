using System.Text.Json.Serialization;

namespace Eltador.License.Dto;

/// <summary>
/// The signed content of a key. Its kind is named in the JSON, so a key parses to the derived type
/// it was issued as.
/// </summary>
[JsonPolymorphic(TypeDiscriminatorPropertyName = "kind")]
[JsonDerivedType(typeof(KeyData), "key")]
[JsonDerivedType(typeof(OfflineKeyData), "offline")]
[JsonDerivedType(typeof(GracePeriodKeyData), "grace")]
public class KeyData
{
    public string LicenseId { get; set; } = string.Empty;

    public DateTime IssuedAt { get; set; }

    public DateTime Expires { get; set; }

    /// <summary>
    /// The fingerprint of the machine the key is bound to; null for a key bound to none.
    /// </summary>
    public byte[]? Fingerprint { get; set; }
}
