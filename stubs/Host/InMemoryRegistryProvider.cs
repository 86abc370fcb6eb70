// Stand-in for the Windows registry: both hives are kept in memory, so the Windows storage runs on
// any machine. Key names are case-insensitive, as in the registry.
using System.Diagnostics.CodeAnalysis;
using Eltador.Registry;

namespace Eltador.License.Stubs.Host;

public class InMemoryRegistryProvider : IRegistryProvider
{
    private readonly InMemoryRegistryKey _localMachine = new();
    private readonly InMemoryRegistryKey _currentUser = new();

    public IRegistryKey GetLocalMachine() => _localMachine;

    public IRegistryKey GetCurrentUser() => _currentUser;

    private sealed class InMemoryRegistryKey : IRegistryKey
    {
        private readonly Dictionary<string, InMemoryRegistryKey> _subKeys = new(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, object> _values = new(StringComparer.OrdinalIgnoreCase);

        public bool TryOpenSubKey(string name, [NotNullWhen(true)] out IRegistryKey? subKey)
        {
            subKey = Find(name.Split('\\'), create: false);
            return subKey is not null;
        }

        public IRegistryKey CreateSubKey(string name) => Find(name.Split('\\'), create: true)!;

        public object? GetValue(string name) => _values.GetValueOrDefault(name);

        /// <summary>
        /// The stub keeps the object exactly as given, so GetValue returns it unchanged; the
        /// Windows registry stores a type it has no kind for as its ToString text.
        /// </summary>
        public void SetValue(string name, object value) => _values[name] = value;

        public void DeleteValue(string name) => _values.Remove(name);

        /// <summary>
        /// Does nothing, so a key stays usable after disposal; a real RegistryKey closes its
        /// handle.
        /// </summary>
        public void Dispose()
        {
        }

        private InMemoryRegistryKey? Find(IEnumerable<string> path, bool create)
        {
            var key = this;
            foreach (var name in path)
            {
                if (!key._subKeys.TryGetValue(name, out var subKey))
                {
                    if (!create)
                    {
                        return null;
                    }

                    key._subKeys[name] = subKey = new InMemoryRegistryKey();
                }

                key = subKey;
            }

            return key;
        }
    }
}
