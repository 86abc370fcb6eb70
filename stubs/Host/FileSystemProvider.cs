// Stand-in for the host application's file system, over System.IO.
using Eltador.FileSystem;

namespace Eltador.License.Stubs.Host;

internal class FileSystemProvider : IFileSystemProvider
{
    public bool Exists(string path) => File.Exists(path);

    public string ReadAllText(string path) => File.ReadAllText(path);

    public void WriteAllText(string path, string contents) => File.WriteAllText(path, contents);

    public void CreateDirectory(string path) => Directory.CreateDirectory(path);

    public void Delete(string path) => File.Delete(path);
}
