/*
 * Exposes the fields of the framework's non-public CollectionChange type, a Change subclass,
 * through a typed wrapper. Create compares the runtime type with one resolved by name from
 * Change's own assembly and returns null on a mismatch. The properties read the wrapped object
 * through a ReflectionMagic dynamic proxy.
 */
using System;
using System.Activities.Presentation.Model;
using System.Diagnostics.CodeAnalysis;
using ReflectionMagic;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.Business
{
    [ExcludeFromCodeCoverage]
    internal class CollectionChangeWrapper
    {
        private readonly dynamic _originalValue;

        public ModelItemCollection Collection => _originalValue.Collection;
        public int Index => _originalValue.Index;
        public ModelItem Item => _originalValue.Item;
        /// <summary>
        /// The underlying operation is converted through its integer value, so 0 becomes Insert and
        /// 1 becomes Delete; the enum below must keep that order.
        /// </summary>
        public OperationType Operation => (OperationType)(int)_originalValue.Operation;
        public ModelTreeManager ModelTreeManager => _originalValue.ModelTreeManager;

        public static CollectionChangeWrapper Create(Change original)
        {
            if (original?.GetType() == OriginalType.Value)
            {
                return new CollectionChangeWrapper(original);
            }
            return null;
        }

        private CollectionChangeWrapper(Change original)
        {
            _originalValue = ((object)original).AsDynamic();
        }
        private static readonly Lazy<Type> OriginalType = new Lazy<Type>(() => Type.GetType(typeof(Change).Namespace + ".CollectionChange, " + typeof(Change).Assembly.GetName().FullName));

        public enum OperationType
        {
            Insert,
            Delete
        }
    }
}
