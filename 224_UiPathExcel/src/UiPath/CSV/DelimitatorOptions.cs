/*
 * Each value is the delimiter's own character code, so casting to char yields it.
 */
namespace UiPath.CSV
{
    public enum DelimitatorOptions
    {
        Comma = ',',
        Semicolon = ';',
        Pipe = '|',
        Caret = '^',
        Tab = '	',
    }
}
