// Stand-in for the workflow designer's model of an edited activity (ModelItem, ModelProperty), its
// editing context, the view-state ids and the annotation texts it attaches to workflow objects, the
// attribute tables that packages register their designer metadata in, and the property grid's entry.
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
        /// <summary>Whether the property holds a value of its own.</summary>
        public virtual bool IsSet => ComputedValue != null;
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

    /// <summary>Collects the designer attributes of types and of their members.</summary>
    public class AttributeTableBuilder
    {
        private readonly AttributeTable _table = new AttributeTable();

        public void AddCustomAttributes(Type type, params Attribute[] attributes) => _table.Add(type, null, attributes);

        public void AddCustomAttributes(Type ownerType, string memberName, params Attribute[] attributes) =>
            _table.Add(ownerType, memberName, attributes);

        /// <summary>The attributes added so far.</summary>
        public AttributeTable CreateTable() => _table.Copy();
    }

    /// <summary>Designer attributes of types (member name null) and of their members, in the order added.</summary>
    public sealed class AttributeTable
    {
        private readonly Collections.Generic.Dictionary<(Type, string), Collections.Generic.List<Attribute>> _attributes = new();

        internal void Add(Type type, string member, Attribute[] attributes)
        {
            if (!_attributes.TryGetValue((type, member), out var list)) _attributes[(type, member)] = list = new();
            list.AddRange(attributes);
        }

        internal AttributeTable Copy()
        {
            var copy = new AttributeTable();
            foreach (var entry in _attributes) copy.Add(entry.Key.Item1, entry.Key.Item2, entry.Value.ToArray());
            return copy;
        }

        public Collections.IEnumerable GetCustomAttributes(Type type) => GetCustomAttributes(type, null);

        public Collections.IEnumerable GetCustomAttributes(Type ownerType, string memberName) =>
            _attributes.TryGetValue((ownerType, memberName), out var list) ? list.ToArray() : Array.Empty<Attribute>();
    }

    /// <summary>The designer's store of attribute tables, which it reads the designers, names and editors from.</summary>
    public static class MetadataStore
    {
        private static readonly Collections.Generic.List<AttributeTable> Tables = new();

        public static void AddAttributeTable(AttributeTable table)
        {
            lock (Tables) Tables.Add(table);
        }
    }
}

namespace System.Activities.Presentation.PropertyEditing
{
    /// <summary>A property as the designer's property grid shows it.</summary>
    public abstract class PropertyEntry
    {
        public abstract string PropertyName { get; }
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
    }
}
