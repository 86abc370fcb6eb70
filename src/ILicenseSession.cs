/*
 * Handle for one use of a license session. Disposing it releases that use, and while it is not
 * expired LicenseKey is non-null.
 */
using System;
using System.Diagnostics.CodeAnalysis;


namespace Eltador.License
{
    public interface ILicenseSession : IAsyncDisposable
    {
        public string? LicenseKey { get; }

        [MemberNotNullWhen(false, nameof(LicenseKey))]
        public bool IsExpired { get; }
    }
}
