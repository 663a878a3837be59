/*
 * Base command carrying an uploaded file's name, size, content stream and tags, stamped with a UTC
 * creation time when constructed.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace UiPath.TestManagementHub.Common.Messaging
{
    public abstract class AttachmentBase : CommandBase
    {
        public string FileName { get; set; }
        public long FileSize { get; set; }
        public Stream Stream { get; set; }
        public IEnumerable<string> Tags { get; set; }
        public DateTime Created { get; set; } = DateTime.UtcNow;
    }
}
