using System;

namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs
{
    /// <summary>
    /// What the database server loads: the project's folder and assemblies, in the caller's UI
    /// culture.
    /// </summary>
    [Serializable]
    public class DataBaseServerInitArgs
    {
        public string[] Assemblies { get; set; }

        public string ProjectFolder { get; set; }

        public string UiCultureName { get; set; }
    }
}
