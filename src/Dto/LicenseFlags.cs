/*
 * Bit flags on license data; IsPromotion is the only flag.
 */
namespace Eltador.License.Dto;

[Flags]
public enum LicenseFlags
{
    None = 0,
    IsPromotion = 1,
}
