// Stand-in for Eltador.MacInterop's CoreFoundation types (see IOKit.cs).
namespace Eltador.MacInterop;

public static class CoreFoundation
{
    public sealed class String
    {
        private String(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public static explicit operator String(string value) => new(value);
    }
}
