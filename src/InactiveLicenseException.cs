/*
 * Thrown when a content feature is used without a seat or a valid trial.
 */
using System;

namespace Eltador.License;

[Serializable]
public class InactiveLicenseException : Exception
{
    public InactiveLicenseException()
    {
    }
}
