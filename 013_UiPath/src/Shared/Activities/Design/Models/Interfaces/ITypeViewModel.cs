using System.Activities.Presentation.Model;
using UiPath.Shared.Activities.Design.Services;

namespace UiPath.Shared.Activities.Design.Models.Interfaces
{
    /// <summary>
    /// Wrapper for different scenarios suported for TypeArgument
    /// </summary>
    internal interface ITypeViewModel
    {
        /// <summary>
        /// Original property modelitem
        /// </summary>
        ModelItem ModelItem { get; }

        /// <summary>
        /// Gets the list of all the loaded types namespaces - assemblies
        /// </summary>
        IEnumerable<string> AllKeys { get; }

        /// <summary>
        /// Adding support for user friendly types e.g.: String (System namespace excluded)
        /// </summary>
        /// <param name="value"></param>
        public void AddSpecialKey(string value);
    }
}
