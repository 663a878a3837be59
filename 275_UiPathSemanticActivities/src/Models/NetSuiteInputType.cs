namespace UiPath.Semantic.Activities.Models
{
    /// <summary>
    /// Input type used in NetSuite
    /// </summary>
    internal enum NetSuiteInputType
    {
        /// <summary>
        /// None is the default and means the input is not a NetSuite input.
        /// </summary>
        None,

        /// <summary>
        /// Simple input
        /// </summary>
        Simple,

        /// <summary>
        /// Rich text input
        /// </summary>
        RichText
    }
}
