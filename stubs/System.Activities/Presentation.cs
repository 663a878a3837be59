// Stand-in for the workflow designer's model of an edited activity (ModelItem, ModelProperty), its
// editing context, the view-state ids and the annotation texts it attaches to workflow objects.
namespace System.Activities.Presentation.Model
{
    public abstract class ModelItem
    {
        public abstract Type ItemType { get; }
        public abstract ModelPropertyCollection Properties { get; }
        public abstract object GetCurrentValue();
    }

    public abstract class ModelProperty
    {
        public abstract string Name { get; }
        public abstract Type PropertyType { get; }
        public abstract bool IsBrowsable { get; }
        public abstract ComponentModel.AttributeCollection Attributes { get; }
        public abstract ModelItem Value { get; }
        /// <summary>The property's value itself (not its model item).</summary>
        public abstract object ComputedValue { get; }
        /// <summary>Sets the property's value; gives the new value's model item.</summary>
        public abstract ModelItem SetValue(object value);
    }

    public abstract class ModelPropertyCollection : Collections.Generic.IEnumerable<ModelProperty>
    {
        public abstract ModelProperty this[string name] { get; }
        /// <summary>The property of that name; null when the item has none.</summary>
        public ModelProperty Find(string name) => Linq.Enumerable.FirstOrDefault(this, p => p.Name == name);
        public abstract Collections.Generic.IEnumerator<ModelProperty> GetEnumerator();
        Collections.IEnumerator Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace System.Activities.Presentation.Metadata
{
    /// <summary>Exported by an activity package to register its designer metadata.</summary>
    public interface IRegisterMetadata
    {
        void Register();
    }
}

namespace System.Activities.Presentation
{
    /// <summary>Names the type argument that the designer gives a generic activity when it is dropped.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultTypeArgumentAttribute : Attribute
    {
        public DefaultTypeArgumentAttribute(Type type) => Type = type;
        public Type Type { get; }
    }

    /// <summary>The designer's shared context of services and items; no designer is here.</summary>
    public class EditingContext : IDisposable
    {
        public void Dispose() { }
    }
}

namespace System.Activities.Presentation.ViewState
{
    using System.Xaml;

    /// <summary>Designer data attached to workflow objects: the id that names an activity across edits.</summary>
    public static class WorkflowViewState
    {
        public static readonly AttachableMemberIdentifier IdRefProperty = new(typeof(WorkflowViewState), "IdRef");

        public static string GetIdRef(object instance) =>
            AttachablePropertyServices.TryGetProperty(instance, IdRefProperty, out string id) ? id : null;

        public static void SetIdRef(object instance, string value)
        {
            if (value is null) AttachablePropertyServices.RemoveProperty(instance, IdRefProperty);
            else AttachablePropertyServices.SetProperty(instance, IdRefProperty, value);
        }
    }
}

namespace System.Activities.Presentation.Annotations
{
    using System.Xaml;

    /// <summary>The annotation text that the designer attaches to a workflow object (an activity, an argument).</summary>
    public static class Annotation
    {
        public static readonly AttachableMemberIdentifier AnnotationTextProperty = new(typeof(Annotation), "AnnotationText");

        public static string GetAnnotationText(object instance) =>
            AttachablePropertyServices.TryGetProperty(instance, AnnotationTextProperty, out string text) ? text : null;

        public static void SetAnnotationText(object instance, string value)
        {
            if (value is null) AttachablePropertyServices.RemoveProperty(instance, AnnotationTextProperty);
            else AttachablePropertyServices.SetProperty(instance, AnnotationTextProperty, value);
        }
    }
}
