namespace Microsoft.CodeAnalysis
{
    using System;

    /// <summary>
    /// A polyfill that we need in order to declare our own compiler features in C#.
    /// It does nothing, but it needs to be in the compilation.
    /// </summary>
    [EmbeddedAttribute]
    internal sealed class EmbeddedAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EmbeddedAttribute"/> class.
        /// </summary>
        public EmbeddedAttribute()
        {
        }
    }
}
