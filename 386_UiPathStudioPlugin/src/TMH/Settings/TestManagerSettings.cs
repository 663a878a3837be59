/*
 * Holds Test Manager settings: a base path, a Guid-keyed string map that starts empty, and a
 * default project.
 */
using System;
using System.Collections.Generic;
using UiPath.Studio.Plugin.TestManagement.Settings;

namespace UiPath.Studio.Plugin.TMH.Settings
{
    internal class TestManagerSettings
    {
        public string TestManagerBasePath { get; set; }
        public Dictionary<Guid, string> IssueKeyTestcaseValues { get; set; } = new Dictionary<Guid, string>();
        public TestManagerProject DefaultProject { get; set; }
    }
}
