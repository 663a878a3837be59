/*
 * A plain data holder for one test case and its owning project. Its setters are internal to the
 * assembly, and it has no validation or behaviour.
 */
using System;
using System.Collections.Generic;
using UiPath.Studio.Interfaces.SolutionManager.Entities;

namespace UiPath.Studio.Plugin.TMH.Services
{
    class TestCaseInfo
    {
        internal string ProjectFullPath { get; set; }

        internal string ProjectName { get; set; }

        internal Guid TestCaseId { get; set; }

        internal string TestCaseFileName { get; set; }

        internal bool IsReadOnly { get; set; }

        internal List<Argument> Arguments { get; set; }
    }
}
