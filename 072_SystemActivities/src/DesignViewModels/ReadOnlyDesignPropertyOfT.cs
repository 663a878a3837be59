/*
 * Typed read-only view of a DesignProperty<T>, exposing its value as T.
 */
namespace System.Activities.DesignViewModels
{
    public class ReadOnlyDesignProperty<T> : ReadOnlyDesignProperty
    {
        public ReadOnlyDesignProperty(DesignProperty<T> property)
            :base(property)
        {            
        }
        /// <summary>
        /// Hides the base object Value; the cast holds because the only constructor accepts a
        /// DesignProperty&lt;T&gt;.
        /// </summary>
        public new T? Value => ((DesignProperty<T>)Property).Value;
    }
}
