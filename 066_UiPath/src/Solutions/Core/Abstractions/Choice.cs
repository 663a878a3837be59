/*
 * Pairs a fixed name with a value that can be replaced later.
 */
namespace UiPath.Solutions.Core.Abstractions;
public class Choice(string name, object value)
{
    public string Name { get; } = name;

    public object Value { get; set; } = value;
}
