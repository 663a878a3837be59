#pragma warning disable CS8618 // Non-nullable field is uninitialized. Consider declaring as nullable.


namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models
{
    /// <summary>
    /// This class defines the request format for the gotoType
    /// endpoint as defined
    /// at https://github.com/OmniSharp/omnisharp-roslyn/wiki/Endpoint:-gotoDefinition.
    /// </summary>
    internal class GoToTypeDefinitionRequest : Request
    {
        /// <summary>
        /// When true, the server may answer with a "$metadata$" location for symbols that live in
        /// referenced assemblies.
        /// </summary>
        public bool WantMetadata { get; set; }
    }
}
