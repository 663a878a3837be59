/*
 * Immutable pair of a test set's numeric id and optional GUID key.
 */
using System;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class TestSetKeysDto
    {
        /// <summary>
        /// The key defaults to null, so new TestSetKeysDto(5) carries only the id.
        /// </summary>
        public TestSetKeysDto(long testSetId, Guid? testSetKey = null)
        {
            TestSetId = testSetId;
            TestSetKey = testSetKey;
        }

        public long TestSetId { get; }
        public Guid? TestSetKey { get; }
    }
}
