/*
 * Supplies a fingerprint of the current machine as raw bytes.
 */
namespace Eltador.License;

public interface IFingerprintProvider
{
    byte[] GetFingerprint();
}
