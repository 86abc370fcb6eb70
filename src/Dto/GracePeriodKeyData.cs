namespace Eltador.License.Dto;

/// <summary>
/// The token that keeps a license usable while the license service cannot be reached.
/// </summary>
public class GracePeriodKeyData : KeyData
{
}
