/*
 * Generic contract that returns an object of the same type given.
 */
namespace UiPath.ResourceBuilder.Serialization;

public interface IAgnosticObjectSerializer
{
    T MakeAgnostic<T>(T obj);
}
