namespace Eltador.Registry;

/// <summary>
/// Reads and saves the product's values in its key under SOFTWARE, in the current user's and the
/// local machine's hive.
/// </summary>
public class RegistryStorage
{
    private const string ProductKeyPath = @"SOFTWARE\Eltador";
    private readonly IRegistryProvider _registryProvider;

    public RegistryStorage(IRegistryProvider registryProvider)
    {
        _registryProvider = registryProvider;
    }

    /// <summary>
    /// Returns the default when the value is missing or not a T.
    /// </summary>
    public T? ReadFromCurrentUser<T>(string name)
    {
        return Read<T>(_registryProvider.GetCurrentUser(), name);
    }

    public T? ReadFromLocalMachine<T>(string name)
    {
        return Read<T>(_registryProvider.GetLocalMachine(), name);
    }

    public void SaveToCurrentUser(string name, object value)
    {
        Save(_registryProvider.GetCurrentUser(), name, value);
    }

    public void SaveToLocalMachine(string name, object value)
    {
        Save(_registryProvider.GetLocalMachine(), name, value);
    }

    public void RemoveFromCurrentUser(string name)
    {
        using var root = _registryProvider.GetCurrentUser();
        using var productKey = root.CreateSubKey(ProductKeyPath);
        productKey.DeleteValue(name);
    }

    private static T? Read<T>(IRegistryKey root, string name)
    {
        using (root)
        {
            if (!root.TryOpenSubKey(ProductKeyPath, out var productKey))
            {
                return default;
            }

            using (productKey)
            {
                return productKey.GetValue(name) is T value ? value : default;
            }
        }
    }

    private static void Save(IRegistryKey root, string name, object value)
    {
        using (root)
        {
            using var productKey = root.CreateSubKey(ProductKeyPath);
            productKey.SetValue(name, value);
        }
    }
}
