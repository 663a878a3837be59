/*
 * Serializable setup sent to the repair process: the project path, the assembly list, the UI
 * culture and who started it.
 */
using System;

namespace UiPath.Studio.WebServiceRepair.Shared.Models.JobArgs
{
    [Serializable]
    public sealed class WebServiceRepairServerInitArgs
    {
        public string ProjectPath { get; set; }

        public string[] Assemblies { get; set; }

        public string UiCultureName { get; set; }

        public string InitiatedBy { get; set; }
    }
}
