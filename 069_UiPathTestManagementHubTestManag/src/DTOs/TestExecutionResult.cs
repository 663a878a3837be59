/*
 * Counts of passed, failed and unset test results, which can be ordered through IComparable.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class TestExecutionResult : IComparable
    {
        [JsonProperty("passed")]
        public int Passed { get; set; }
        [JsonProperty("failed")]
        public int Failed { get; set; }
        [JsonProperty("none")]
        public int None { get; set; }
        /// <summary>
        /// Compares Failed first, then None, then Passed, each in ascending order. For example, 1
        /// failed and 0 passed against 0 failed and 50 passed returns 1, because Failed decides
        /// before Passed is read.
        /// </summary>
        public int CompareTo(object obj)
        {
            var item = obj as TestExecutionResult;
            if (Failed < item.Failed) return -1;
            else if (Failed > item.Failed) return 1;
            else if (None < item.None) return -1;
            else if (None > item.None) return 1;
            else if (Passed < item.Passed) return -1;
            else if (Passed > item.Passed) return 1;
            else return 0;
        }
    }

}
