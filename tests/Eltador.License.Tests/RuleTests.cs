/*
 * Tests the plain rule types. These are LicenseInfoPrioritizer's ordering, the equality comparers
 * for LicenseStatus and LicenseData, and LicenseInformationHelper's mapping from an error to a
 * status. Each test builds DTOs in local helper functions and uses neither the container nor
 * files.
 */
using Eltador.License.Dto;

namespace Eltador.License.Tests;

public class RuleTests
{
    [Fact]
    public void Prioritize_OrdersByLocationThenSeatThenNoErrorThenFixedThenFreeSeats()
    {
        // The helper fixes UsedSeatsCount at 1 and sets TotalSeatsCount to 1 + free, so free gives
        // the seats left. For example, free: 5 means six total and five free.
        LicenseInfo License(string id, LicenseKeyStorageLocation location, bool seat = false, LicenseError error = LicenseError.None, LicenseType type = LicenseType.Trial, int free = 0) => new()
        {
            LicenseId = id,
            LicenseKeyStorageLocation = location,
            LicenseStatus = new LicenseStatus { OccupiesSeat = seat, Error = error, UsedSeatsCount = 1 },
            LicenseData = new LicenseData { Type = type, TotalSeatsCount = 1 + free },
        };
        const LicenseKeyStorageLocation user = LicenseKeyStorageLocation.LocalCurrentUser;

        var ordered = LicenseInfoPrioritizer.Prioritize(
        [
            License("machine", LicenseKeyStorageLocation.LocalMachine, seat: true),
            License("error", user, type: LicenseType.Fixed, error: LicenseError.Expired),
            License("fixed-few-free", user, type: LicenseType.Fixed, free: 1),
            License("trial", user, free: 9),
            License("fixed-more-free", user, type: LicenseType.Fixed, free: 5),
            License("seat", user, seat: true, error: LicenseError.UsedElsewhere),
        ]);

        // "machine" comes last even though it holds a seat, because LocalMachine ranks below the
        // user location. Among user keys, "seat" leads despite its UsedElsewhere error. The
        // error-free keys follow with Fixed before Trial, "fixed-more-free" (5 free) ahead of
        // "fixed-few-free" (1), and "trial" after both despite its 9 free. "error" comes after
        // them all although it is Fixed.
        Assert.Equal(["seat", "fixed-more-free", "fixed-few-free", "trial", "error", "machine"], ordered.Select(l => l.LicenseId));
    }

    [Fact]
    public void LicenseStatusEqualityComparer_ComparesSeatSeatsFeatureSetAndError()
    {
        LicenseStatus Status() => new() { OccupiesSeat = false, UsedSeatsCount = 2, FeatureSet = LicenseFeatureSet.Basic, Error = LicenseError.Expired };
        var comparer = LicenseStatusEqualityComparer.Default;

        // Two nulls are equal; a value against null is not.
        Assert.True(comparer.Equals(null!, null!));
        Assert.False(comparer.Equals(Status(), null!));
        Assert.True(comparer.Equals(Status(), Status()));
        // Statuses that differ only in Error, or only in UsedSeatsCount, are unequal.
        Assert.False(comparer.Equals(Status(), new LicenseStatus { UsedSeatsCount = 2, FeatureSet = LicenseFeatureSet.Basic, Error = LicenseError.Invalid }));
        Assert.False(comparer.Equals(Status(), new LicenseStatus { UsedSeatsCount = 3, FeatureSet = LicenseFeatureSet.Basic, Error = LicenseError.Expired }));
    }

    [Fact]
    public void LicenseDataEqualityComparer_CountsMetadataOrder()
    {
        LicenseData Data(params KeyValuePair<string, string>[]? metadata) => new() { Type = LicenseType.Standard, TotalSeatsCount = 3, Metadata = metadata };
        KeyValuePair<string, string> name = new("Name", "Ada"), email = new("EmailAddress", "ada@example.org");
        var comparer = LicenseDataEqualityComparer.Default;

        Assert.True(comparer.Equals(Data(name, email), Data(name, email)));
        // Metadata is compared in order, so the same two pairs swapped are unequal. A one-pair
        // list differs from null, while two nulls match.
        Assert.False(comparer.Equals(Data(name, email), Data(email, name)));
        Assert.False(comparer.Equals(Data(name), Data(null)));
        Assert.True(comparer.Equals(Data(null), Data(null)));
        // Data() passes an empty params array and the other side also has an empty list, so the
        // inequality comes from ExpirationDateUtc being set on one side only.
        Assert.False(comparer.Equals(Data(), new LicenseData { Type = LicenseType.Standard, TotalSeatsCount = 3, Metadata = [], ExpirationDateUtc = DateTime.UnixEpoch }));
    }

    [Fact]
    public void LicenseInformationHelper_NoErrorHoldsTheFullSetOnASeat_AnErrorTheBasicSetWithout()
    {
        var ok = LicenseInformationHelper.GetLicenseStatus(LicenseError.Ok);
        var expired = LicenseInformationHelper.GetLicenseStatus(LicenseError.Expired);

        // The Ok input becomes a status on one seat with the Full set and an error of None.
        // Expired gets no seat, zero used seats and the Basic set.
        Assert.Equal((true, 1, LicenseFeatureSet.Full, LicenseError.None), (ok.OccupiesSeat, ok.UsedSeatsCount, ok.FeatureSet, ok.Error));
        Assert.Equal((false, 0, LicenseFeatureSet.Basic, LicenseError.Expired), (expired.OccupiesSeat, expired.UsedSeatsCount, expired.FeatureSet, expired.Error));
    }
}
