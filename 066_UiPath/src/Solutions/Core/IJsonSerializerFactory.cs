/*
 * Returns an IJsonSerializer, either the default one or one chosen by name.
 */
namespace UiPath.Solutions.Core;

public interface IJsonSerializerFactory
{
    IJsonSerializer Get();
    IJsonSerializer Get(string name);
}
