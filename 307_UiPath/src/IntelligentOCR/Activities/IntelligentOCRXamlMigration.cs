/*
 * Describes a XAML migration that removes the listed DataContracts namespaces and their assembly
 * reference from workflow files and adds nothing in their place.
 */
using System.Collections.Generic;
using UiPath.Activities.Contracts;

namespace UiPath.IntelligentOCR.Activities
{  
    /// <summary>
    /// Strips the TorvaVio.DataContracts namespaces and the assembly reference from workflow XAML;
    /// no namespaces are added.
    /// </summary>
    public class IntelligentOCRXamlMigration : XamlMigration
    {
        /// <summary>
        /// A new array is built on each read, so callers cannot change the list held by the
        /// migration.
        /// </summary>
        public override IEnumerable<string> NamespacesToRemove => new string[]
        {
            "UiPath.TorvaVio.DataContracts.Classification",
            "UiPath.TorvaVio.DataContracts.DataExtraction",
            "UiPath.TorvaVio.DataContracts.Dom",
            "UiPath.TorvaVio.DataContracts.Results",
            "UiPath.TorvaVio.DataContracts.Taxonomy",
            "UiPath.TorvaVio.DataContracts.Training"
        };
        /// <summary>
        /// Empty, so the migration only strips namespaces and never adds any.
        /// </summary>
        public override IEnumerable<string> NamespacesToAdd => new string[] { };
        public override IEnumerable<string> AssemblyReferencesToRemove => new string[]
        {
            "UiPath.TorvaVio.DataContracts"
        };
    }
}
