/*
 * Checks the license queries (validity, feature gates, activation, removal, content verification
 * and metadata) against several license states. The refused trial goes through the real container
 * and initialization. The other states use FakeLicense, which just hands back a LicenseInfo built
 * in the test: an uninitialized license, a Standard license used elsewhere, an expired trial and
 * license metadata.
 */
using Eltador.License.Dto;

namespace Eltador.License.Tests;

public class EltadorLicenseExtensionTests
{
    [Fact]
    public async Task RefusedTrial_IsNotValidAndOpensNoFeature()
    {
        // The license comes from the test host's container rather than a fake, so the whole
        // initialization runs before the queries.
        using var host = new TestHost();
        var license = host.Resolve<IEltadorLicense>();
        await license.EnsureInitializedAsync();

        Assert.False(license.IsValid());
        Assert.False(license.IsTrialValid());
        Assert.False(license.IsStartEltadorAvailable());
        Assert.False(license.IsExeExportAvailable());
        Assert.False(license.IsScreenshotAvailable());
        Assert.True(license.CanBeUpgraded());
        Assert.False(license.CanBeRemoved());
        Assert.Throws<InactiveLicenseException>(license.VerifyContentFeatureAvailability);
    }

    [Fact]
    public void VerifyContentFeatureAvailability_NotInitialized_ThrowsInactiveLicense()
    {
        // FakeLicense(null) makes SelectedLicense throw InvalidOperationException, so this checks
        // that the verification still reports an uninitialized license as
        // InactiveLicenseException.
        Assert.Throws<InactiveLicenseException>(new FakeLicense(null).VerifyContentFeatureAvailability);
    }

    [Fact]
    public void StandardUsedElsewhereWithoutSeat_IsValidButNeitherStartsNorOpensContent()
    {
        // UsedElsewhere with the Basic feature set: the Standard type makes the license valid and
        // full, yet it neither starts nor opens content, and it can be activated but not
        // deactivated.
        var license = new FakeLicense(new LicenseInfo
        {
            LicenseKeyStorageLocation = LicenseKeyStorageLocation.LocalCurrentUser,
            LicenseStatus = new LicenseStatus { Error = LicenseError.UsedElsewhere, FeatureSet = LicenseFeatureSet.Basic },
            LicenseData = new LicenseData { Type = LicenseType.Standard },
        });

        Assert.True(license.IsValid());
        Assert.True(license.IsFullValid());
        Assert.False(license.IsStartEltadorAvailable());
        Assert.True(license.CanBeActivated());
        Assert.False(license.CanBeDeactivated());
        Assert.True(license.FixedSeatLicenseIsUsed());
        Assert.Throws<InactiveLicenseException>(license.VerifyContentFeatureAvailability);

        // FakeLicense returns the same LicenseInfo instance each time, so the flag set here is
        // seen by the queries below.
        license.SelectedLicense.LicenseData.Flags = LicenseFlags.IsPromotion;

        // With IsPromotion set, the same license used elsewhere can no longer be activated.
        Assert.True(license.IsPromo());
        Assert.False(license.CanBeActivated());
    }

    [Fact]
    public void ExpiredTrial_KeepsTheTrialFeatureGatesButOpensNoContent()
    {
        // Error Expired with the Trial feature set: screenshots stay available while exe export,
        // starting and content are closed.
        var license = new FakeLicense(new LicenseInfo
        {
            LicenseStatus = new LicenseStatus { Error = LicenseError.Expired, FeatureSet = LicenseFeatureSet.Trial },
            LicenseData = new LicenseData { Type = LicenseType.Trial },
        });

        Assert.True(license.IsTrialExpired());
        Assert.False(license.IsTrialValid());
        Assert.True(license.IsScreenshotAvailable());
        Assert.False(license.IsExeExportAvailable());
        Assert.False(license.IsStartEltadorAvailable());
        Assert.Throws<InactiveLicenseException>(license.VerifyContentFeatureAvailability);
    }

    [Fact]
    public void Metadata_IsReadByKeyAndJoinedInOrder()
    {
        // Name appears twice, so the lookups show that the first match is taken and that
        // GetLicenseInfo joins every pair as key=value with # in list order.
        var license = new FakeLicense(new LicenseInfo
        {
            LicenseData = new LicenseData { Metadata = [new("Name", "Ada"), new("EmailAddress", "ada@example.org"), new("Name", "Other")] },
        });

        Assert.Equal("Ada", license.GetUserFullName());
        Assert.Equal("ada@example.org", license.GetEmailAddress());
        Assert.Equal("Name=Ada#EmailAddress=ada@example.org#Name=Other", license.GetLicenseInfo());
        // The lower-case name matches no key, so the fallback is returned.
        Assert.Equal("fallback", license.SelectedLicense.LicenseData.GetMetadataFieldOrDefault("name", "fallback"));
        // A null LicenseData gives an empty string for GetLicenseInfo and the fallback for a field
        // lookup, without throwing.
        Assert.Equal(string.Empty, new LicenseInfo { LicenseData = null! }.GetLicenseInfo());
        Assert.Equal("fallback", ((LicenseData)null!).GetMetadataFieldOrDefault("Name", "fallback"));
    }

    /// <summary>
    /// A license in a given state; null for one not yet initialized.
    /// </summary>
    private sealed class FakeLicense(LicenseInfo? selectedLicense) : IEltadorLicense
    {
        /// <summary>
        /// Throws when constructed with null; IsInitialized tests the same null.
        /// </summary>
        public LicenseInfo SelectedLicense => selectedLicense ?? throw new InvalidOperationException("License not yet initialized.");

        /// <summary>
        /// The selected license is the only one listed, so reading the list also throws while it is
        /// null.
        /// </summary>
        public IReadOnlyList<LicenseInfo> AllLicenses => [SelectedLicense];

        public bool IsInitialized => selectedLicense != null;

        /// <summary>
        /// Does nothing, since the state is fixed at construction.
        /// </summary>
        public Task EnsureInitializedAsync() => Task.CompletedTask;
    }
}
