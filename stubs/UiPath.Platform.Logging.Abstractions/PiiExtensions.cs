// Stand-in for the maker's UiPath.Platform.Logging.Abstractions package: marks a log argument as
// holding no personal data. The stand-in logger redacts nothing, so the value goes on unchanged.
namespace UiPath.Platform.Logging.Abstractions
{
    public static class PiiExtensions
    {
        public static T AsNotPii<T>(this T value) => value;
    }
}
