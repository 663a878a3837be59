using System.Collections.Generic;
using UiPath.Studio.Contracts;

namespace UiPath.Project.ProjectData
{
    /// <summary>
    /// A web service as the project file records it.
    /// </summary>
    public class ProjectWebServiceData : IWebServiceReference
    {
        public string Namespace { get; set; }
        public string WebDocumentUri { get; set; }
        public string UniqueReference { get; set; }
        public List<string> Operations { get; set; } = new List<string>();
        public string ServiceType { get; set; }
        public string RawDocument { get; set; }
        public bool LinkedResources { get; set; }
        public int Version { get; set; }
    }
}
