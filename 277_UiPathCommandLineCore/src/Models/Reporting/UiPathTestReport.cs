/*
 * Describes a test report as a list of test set runs. Each run carries its packages and test case
 * runs, and each case run carries its assertions and optional robot logs. The types hold data
 * only, with no computation between them.
 */
using System;
using System.Collections.Generic;
using UiPath.Orchestrator.Web.ClientV3;

namespace UiPath.CommandLine.Core.Models.Reporting
{
    public class UiPathTestReport
    {
        /// <summary>
        /// TestSetExecutions stays null until it is assigned.
        /// </summary>
        public UiPathTestReport()
        {
            
        }

        public UiPathTestReport(TestSetRun run)
        {
            // The single run is wrapped in a new one-element list.
            TestSetExecutions = new List<TestSetRun>() { run };
        }

        public UiPathTestReport(IList<TestSetRun> runs)
        {
            // The caller's list reference is stored, so later changes to that list show in the
            // report.
            TestSetExecutions = runs;
        }
        
        public IList<TestSetRun> TestSetExecutions { get; set; }
        
        /// <summary>
        /// One executed test case; DataVariationIdentifier distinguishes runs of the same case with
        /// different data.
        /// </summary>
        public class TestCaseRun
        {
            public long Id { get; set; }
            public long TestCaseId { get; set; }
            public string Name { get; set; }
            public List<TestCaseAssertion> Assertions { get; set; }
            public string PackageIdentifier { get; set; }
            public string Status { get; set; }
            public DateTime StartTime { get; set; }
            public string JobId { get; set; }
            public double DurationMs { get; set; }
            public string EntryPointPath { get; set; }
            public string VersionNumber { get; set; }
            public string InputArguments { get; set; }
            public string OutputArguments { get; set; }
        
            public IEnumerable<LogDto> RobotLogs { get; set; }
            
            public string DataVariationIdentifier { get; set; }
        }
    
        public class TestCaseAssertion
        {
            public string Message { get; set; }
            public bool Succeeded { get; set; }
        }
    
        public class TestPackage
        {
            public string Name { get; set; }
            public string Version { get; set; }
        }
    
        /// <summary>
        /// The counts are plain values set by whoever fills the report; nothing derives them from
        /// TestCaseExecutions.
        /// </summary>
        public class TestSetRun
        {
            public long Id { get; set; }
            public long TestSetId { get; set; }
            public string Name { get; set; }
            public string Environment { get; set; }
            public int TestCasesCount { get; set; }
            public int FailuresCount { get; set; }
            public double Time { get; set; }
            public double DurationMs { get; set; }
            public List<TestPackage> Packages { get; set; }
            public DateTime StartTime { get; set; }
            public List<TestCaseRun> TestCaseExecutions { get; set; }
            public int CanceledCount { get; set; }
            public string Status { get; set; }
            public int ErrorsCount { get; set; }
        }
    }
}
