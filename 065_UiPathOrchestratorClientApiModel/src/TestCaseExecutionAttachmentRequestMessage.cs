using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections;
using System.Collections.Generic;

namespace UiPath.Orchestrator.Client.Api.Models
{
    /// <summary>
    /// Request body with authorized values for a attachment creation request.
    ///  This is useful for granting rights in a Test Robot context.
    /// </summary>
    public class TestCaseExecutionAttachmentRequestMessage
    {
        /// <summary>
        /// The Job under whose context the attachment is going to be created
        /// </summary>
        public Guid JobKey { get; set; }

        /// <summary>
        /// The tags that authorize the token to upload, download
        /// or send Test Executions to any folder
        /// </summary>
        public IEnumerable<string> Tags { get; set; }
    }
}
