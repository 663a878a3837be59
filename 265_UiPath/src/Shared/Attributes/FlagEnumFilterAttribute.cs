    /*
     * Property attribute holding one arbitrary object, set once by the constructor and read
     * through Selectable.
     */
    using System;

    namespace UiPath.Shared.Attributes
    {
        [AttributeUsage(AttributeTargets.Property)]
        internal class FlagEnumFilterAttribute : Attribute
        {
            public object Selectable { get; }

            public FlagEnumFilterAttribute(object selectable)
            {
                this.Selectable=selectable;
            }
        }
    }
