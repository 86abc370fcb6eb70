// Starts the license module as a host application does: the module and the host's services in one
// container, an optional license key stored for the current user, then the license asked.
using Autofac;
using Eltador.License;
using Eltador.License.Stubs.Host;

// The license module is registered before the host module; when both register the same service,
// Autofac resolves the one registered last.
var builder = new ContainerBuilder();
builder.RegisterModule<LicenseModule>();
builder.RegisterModule(new HostModule());
// await using disposes the container, and the services it created, asynchronously when the program
// ends.
await using var container = builder.Build();

// Exactly one argument is taken as a license key and stored before the license is resolved and
// initialized; any other argument count leaves the stored key unchanged.
if (args.Length == 1)
{
    container.Resolve<ILicenseKeyStorageWrapper>().UpdateLicenseKey(args[0]);
}

var license = container.Resolve<IEltadorLicense>();
// Initialization is awaited before SelectedLicense and the queries below are read.
await license.EnsureInitializedAsync().ConfigureAwait(false);

var selected = license.SelectedLicense;
Console.WriteLine($"Storage location: {selected.LicenseKeyStorageLocation}");
Console.WriteLine($"License key: {(selected.LicenseKey.Length == 0 ? "(trial)" : selected.LicenseKey)}");
Console.WriteLine($"License id: {selected.LicenseId}");
Console.WriteLine($"Type: {license.Type()}");
Console.WriteLine($"Error: {license.Error()}");
Console.WriteLine($"Feature set: {license.FeatureSet()}");
Console.WriteLine($"Occupies seat: {license.OccupiesSeat()}");
Console.WriteLine($"Licenses found: {license.AllLicenses.Count}");
Console.WriteLine($"IsValid: {license.IsValid()}");
Console.WriteLine($"IsStartEltadorAvailable: {license.IsStartEltadorAvailable()}");
Console.WriteLine($"IsExeExportAvailable: {license.IsExeExportAvailable()}");
Console.WriteLine($"IsScreenshotAvailable: {license.IsScreenshotAvailable()}");
Console.WriteLine($"CanBeActivated: {license.CanBeActivated()}");

// A refused license is signalled by InactiveLicenseException rather than a return value; any other
// exception is not caught and ends the program.
try
{
    license.VerifyContentFeatureAvailability();
    Console.WriteLine("VerifyContentFeatureAvailability: passes");
}
catch (InactiveLicenseException)
{
    Console.WriteLine("VerifyContentFeatureAvailability: throws InactiveLicenseException");
}
