// Stand-in for the workflow designer's model of an edited activity (ModelItem, ModelProperty) and
// the designer metadata that activity packages register.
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
    }

    public abstract class ModelPropertyCollection : Collections.Generic.IEnumerable<ModelProperty>
    {
        public abstract ModelProperty this[string name] { get; }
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
