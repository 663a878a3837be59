// Stand-in for the designer wrapper contract of the .NET workflow designer port: a designer-side
// object that wraps a workflow element and hands the element back.
namespace System.Activities.Presentation.Common.Wrappers
{
    public interface IDesignWrapper
    {
        T Unwrap<T>();
    }
}
